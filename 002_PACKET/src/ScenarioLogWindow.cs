/*
 * Shows a scrollable log of the dialogue already played in the active scenario. Each time the
 * window is enabled, RefreshLog takes the active scenario and event index from ScenarioControlMgr
 * and clears the UITable. It then adds one talk-box item for each #charOn or #text event before
 * that index, choosing a left, right or centre prefab by position. The table is laid out again on
 * the frame after enabling. While enabled, the window listens for orientation changes to move its
 * close button.
 */
using System;
using UnityEngine;

public class ScenarioLogWindow : MonoBehaviour
{
    private UITable table;

    /// <summary>
    /// Holds the frame number at enable time; Update compares against it to reposition exactly one
    /// frame later.
    /// </summary>
    private int _enabledFrameCount = 0;

    private string _lastScenarioFileName = string.Empty;
    /// <summary>
    /// Set to 0 before the RefreshLog loop and to the active event index after it.
    /// </summary>
    private int _lastIndex = 0;

    void OnEnable()
    {
        RefreshLog();

        _enabledFrameCount = Time.frameCount;
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
    }

    void OnDisable()
    {
        // During shutdown, RotationManager.Instance is not accessed and the handler is left
        // subscribed.
        if (GameManager.isShuttingDown == false)
            RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    // Use this for initialization
    void Start()
    { }

    // Update is called once per frame
    void Update()
    {
        // True only on the frame right after OnEnable, giving the table a second layout pass after
        // the items added in RefreshLog.
        if (_enabledFrameCount + 1 == Time.frameCount)
        {
            table.Reposition();
        }
    }

    void InitControl()
    {
        if (table == null)
            table = GetComponentInChildren<UITable>();
    }

    void RefreshLog()
    {
        InitControl();

        sScenarioInfo scenarioInfo = ScenarioControlMgr.Instance.GetActiveScenarioData();
        int eventIndex = ScenarioControlMgr.Instance.GetActiveScenarioEventIndex();

        UIPanel panel = table.GetComponentInParent<UIPanel>();
        // The clip area spans the full UI root width and the UI root height minus 70.
        panel.baseClipRegion = new Vector4(0f, 0f, RotationManager.Instance.uirootWidth, RotationManager.Instance.uirootHeight - 70);

        OnOrientationChanged();

        NGUITools.DestroyChildren(table.transform);

        UIScrollView scrollView = table.GetComponentInParent<UIScrollView>();
        scrollView.ResetPosition();

        _lastIndex = 0;

        if (scenarioInfo.EventList == null)
            return;

        // 무언가 덜 불려서 버그가 발생하고 있다. 안그래도 이것 저것 바꿔서 이상하니 마지막 이벤트 인덱스 보다 적으면 무시
        // 인덱스가 넘어가면 에러, 버그란 말이다.
        if (scenarioInfo.EventList.Count < eventIndex)
            return;

        for (int i = 0; i < eventIndex; ++i)
        {// 원래대로라면 다음 버튼을 누를때 eventIndex 시작은 다음을 의미하나
         // 계속 시나리오나 그 외 전투 로그나 십년동안 항상 이렇게 표시되서 divergent flow를 클 수는 없다.

            if (i < _lastIndex)// 이전 버퍼는 읽지 않는다.
                continue;

            var eventData = scenarioInfo.EventList[i];
            string[] strBuffer = eventData.ToString().Split('\t');

            // The explicit #textBgOn/#textBgOff/#textShakeOn/#textShakeOff check must stay before
            // the Contains("#text") branch, because all four tags contain "#text" and would
            // otherwise be logged as dialogue.
            if (strBuffer[0].Contains("#charOn"))
            {
                ParseCharData(eventData.ToString());
            }
            else if (strBuffer[0].Equals("#textBgOn") || strBuffer[0].Equals("#textBgOff") || strBuffer[0].Equals("#textShakeOn") || strBuffer[0].Equals("#textShakeOff"))
            {
                continue;
            }
            else if (strBuffer[0].Contains("#text"))
            {
                ParseTextData(eventData.ToString());
            }
        }

        table.Reposition();

        _lastScenarioFileName = scenarioInfo.FileName;
        _lastIndex = eventIndex;
    }

    /// <summary>
    /// Trims trailing empty columns and requires at least five columns. The character key is column
    /// 1 up to any '#', and then up to any '@'. The box position is the character at index 7 of the
    /// tag; for example, "#charOn2" yields 2, the right box.
    /// </summary>
    void ParseCharData(string data)
    {
        string[] strBuffer = data.ToString().Split('\t');
        int zeroCount = 0;

        for (int i = strBuffer.Length - 1; i >= 0; --i)
        {
            if (strBuffer[i] == string.Empty)
                zeroCount++;
            else
                break;
        }

        if (zeroCount > 0)
        {
            var array = new string[strBuffer.Length - zeroCount];
            for (int i = 0; i < array.Length; ++i)
            {
                array[i] = strBuffer[i];
            }
            strBuffer = array;
        }

        // At least five columns are read below (tag, character, ..., text in index 4), so rows
        // with four or fewer are skipped.
        if (strBuffer.Length <= 4)
        {
            return;
        }

        sCharacterDataSet dataSet = new sCharacterDataSet();
        string[] strCharName = strBuffer[1].ToString().Split('#');
        string charKey = strCharName[0];
        string defaultKey = string.Empty;

        if (charKey.Contains("@"))
        {
            var array = charKey.Split('@');
            charKey = array[0];
            defaultKey = array[1];
        }

        if (charKey == "Char_Leader")
        {
            // "Char_Leader" is replaced by the player's leader: first "Char_" plus its className.
            // If that key is not in the table, the last four characters of mainClassType's name
            // are removed and the result is passed through ConvertName.
            CharacterData leaderCharacter = GameManager.instance.playerData.GetLeaderCharacter();
            charKey = string.Format("Char_{0}", leaderCharacter.className);

            if (!ScenarioDataMgr.Instance.GetCharacterDataSet(charKey, ref dataSet))
            {

                string className = leaderCharacter.mainClassType.ToString();
                className = className.Substring(0, className.Length - 4);
                charKey = string.Format("Char_{0}", CharacterData.ConvertName(className));
            }
        }

        bool findChar = ScenarioDataMgr.Instance.GetCharacterDataSet(charKey, ref dataSet);

        if (findChar)
        {
            int charPos = int.Parse(strBuffer[0].Substring(7, 1));
            // Column 4 holds the line's string key, which the item resolves to display text in its
            // Start.
            AddGridData(charPos, dataSet.PortraitSpriteName, dataSet.NameStringKey, strBuffer[4].ToString(), false);
        }
    }

    /// <summary>
    /// Column 1 is passed as the name key and column 3 as the text. The #text1/2/3 position is
    /// overridden in AddGridData, where text entries always use the centre box.
    /// </summary>
    void ParseTextData(string data)
    {
        string[] strBuffer = data.ToString().Split('\t');
        int textPos = 0;

        if (strBuffer[0].ToString() == "#text1")
        {
            textPos = 1;
        }
        else if (strBuffer[0].ToString() == "#text2")
        {
            textPos = 2;
        }
        else if (strBuffer[0].ToString() == "#text3")
        {
            textPos = 3;
        }

        AddGridData(textPos, string.Empty, strBuffer[1].ToString(), strBuffer[3].ToString(), true);
    }

    /// <summary>
    /// Text entries always use position 3, the centre box, and character entries at position 3 use
    /// position 1, the left box. Any other position, such as 0 or 4, loads no prefab and the entry
    /// is dropped.
    /// </summary>
    void AddGridData(int pos, string imageName, string NameStringKey, string text, bool textData)
    {
        if (textData)
            pos = 3;

        if (!textData && pos == 3)
            pos = 1;

        GameObject childUI = null;

        switch (pos)
        {
            case 1:
                childUI = jRes.LoadData<GameObject>("UI/ScrollViewItemUI/ScenarioLog_TalkBox_L", "None");
                break;

            case 2:
                childUI = jRes.LoadData<GameObject>("UI/ScrollViewItemUI/ScenarioLog_TalkBox_R", "None");
                break;

            case 3:
                childUI = jRes.LoadData<GameObject>("UI/ScrollViewItemUI/ScenarioLog_TalkBox_C", "None");
                break;
        }

        if (childUI == null)
            return;

        GameObject child = NGUITools.AddChild(table.gameObject, childUI);

        if (child != null)
        {
            ScenarioLogWindow_Item item = child.AddComponent<ScenarioLogWindow_Item>();
            // RefreshInfo is called in the same call as AddComponent, so the values are stored
            // before the item's Start reads them.
            item.RefreshInfo(pos, imageName, NameStringKey, text);
        }
    }

    public void OnOrientationChanged()
    {
        // X is 320 in portrait and 600 in landscape. Y is 325 at a UI root height of 720 and moves
        // by half of any difference; for example, a height of 800 gives 365.
        transform.FindChild("Btn_Close").localPosition = new Vector3(RotationManager.Instance.isLandscape == false ? 320 : 600, 325 + (RotationManager.Instance.uirootHeight - 720) * 0.5f);
    }
}
