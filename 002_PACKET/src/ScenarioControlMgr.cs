using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class ScenarioControlMgr : MonoBehaviour
{
    private static ScenarioControlMgr _instance;

    public static ScenarioControlMgr Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ScenarioControlMgr)) as ScenarioControlMgr;

                if (_instance == null)
                {
                    // 동적 생성
                    _instance = new GameObject("ScenarioControlMgr", typeof(ScenarioControlMgr)).GetComponent<ScenarioControlMgr>();
                }
            }

            return _instance;
        }
    }

    private sScenarioInfo ActiveScenarioData;
    private List<sScenarioInfo> ScenarioDataList = new List<sScenarioInfo>();
    int ScenarioEventIndex = 0;
    private int _ActiveScenarioIndex = -1;
    private int ActiveScenarioIndex { get { return _ActiveScenarioIndex; } set { _ActiveScenarioIndex = value; } }
    private int ShowInputNameIndex = -1;
    private bool ActiveScenarioBreak = false;
    private bool ActiveScenarioPause = false;
    public void SetActiveScenarioBreak(bool state) { ActiveScenarioBreak = state; }
    public void SetActiveScenarioPause(bool state) { ActiveScenarioPause = state; }
    float ClickEventTime = 0f;
    float DelayTime = 0f;
    bool AutoPlay = false;

    private bool _StoryQuestScenarioPlay = false;
    private bool StoryQuestScenarioPlay { get { return _StoryQuestScenarioPlay; } set { _StoryQuestScenarioPlay = value; } }
    private float _voiceVolume = 1.0f;
    public float m_DefaultDelayTime;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public sScenarioInfo GetActiveScenarioData() { return ActiveScenarioData; }
    public int GetActiveScenarioEventIndex() { return ScenarioEventIndex; }
    public void SetDelayTime(float time) { DelayTime = time; }


    private eScenarioSceneType GetCurrentSceneIndex()
    {
        eScenarioSceneType type = eScenarioSceneType.eNONE;

        return type;
    }

    // Update is called once per frame
    void Update()
    {
        // 로딩 중일 수도 있으니 여기서는 로딩 체크하지 말자.
        // 로딩 화면에서 시나리오가 나오는 게 맞을 수도 있다.

        if (ActiveScenarioIndex == -1)
            return;

        ClickEventTime += Time.unscaledDeltaTime;

        if (DelayTime >= 0.0f)
            DelayTime -= Time.unscaledDeltaTime;

        if (ActiveScenarioBreak == false && ActiveScenarioPause == false && DelayTime < 0.0f)
            ActiveScenario();
    }

    public void PlayScenarioByQuest(string inScenarioName)
    {
        if (PlatformManager.Instance.GetLowMemoryLevel() == 0)
        {
            // hadnleLoading only type
            PlayScenario(inScenarioName, true);
        }
        else
        {
            StartCoroutine(PlayScenarioByQuestAsync(inScenarioName));
        }
    }

    IEnumerator PlayScenarioByQuestAsync(string inScenarioName)
    {
        Overlay.instance.ActivateLoadingIndicator(true, "PlayScenarioByQuestAsync");
        yield return ScenarioUIMgr.Instance.TryToUnloadResources();
        // handleOtherLoading type
        PlayScenario(inScenarioName, true);
        Overlay.instance.ActivateLoadingIndicator(false, "PlayScenarioByQuestAsync");
    }

    public bool PlayScenario(string inScenarioName, bool isStoryQuest)
    {
        if (ActiveScenarioIndex != -1)
        {
            // 이미 실행중. 실패 처리 해야 함.
            return false;
        }

        StoryQuestScenarioPlay = false;

        for (int i = 0; i < ScenarioDataList.Count; i++)
        {
            if (ScenarioDataList[i].FileName == inScenarioName)
            {
                ActiveScenarioData = ScenarioDataList[i];
                ActiveScenarioIndex = i;
                ScenarioEventIndex = 0;
                StoryQuestScenarioPlay = isStoryQuest;
                ActiveScenarioPause = true;

                StartCoroutine(CrtDownloadVoiceAndPlayScenario());
                return true;
            }
        }

        return false;
    }

    IEnumerator CrtDownloadVoiceAndPlayScenario()
    {
        if (GameManager.IsUsingBundle())
        {
            Overlay.instance.ActivateLoadingIndicator(true, "Scenario");

            for (int i = 0; i < ActiveScenarioData.EventList.Count; i++)
            {
                object data = ActiveScenarioData.EventList[i];
                string[] str = data.ToString().Split('\t');

                if (str[0].Contains("#soundVc") || str[0].Contains("#soundBg"))
                {
                    string[] str_split = data.ToString().Split('\t');
                    if (str_split != null && str_split.Length > 1)
                    {
                        string voiceName = str_split[1].ToString();
                        if (ABDownloader.Instance.IsBundleInCache(voiceName) == false)
                            yield return ABDownloader.Instance.LoadBundleAsync(voiceName, false);
                    }

                }
            }
        }

        StartScenario();
        if (GameManager.IsUsingBundle())
            Overlay.instance.ActivateLoadingIndicator(false, "Scenario");
    }

    void StartScenario()
    {
        ShowInputNameIndex = -1;
        for (int i = 0; i < ActiveScenarioData.EventList.Count; i++)
        {
            object data = ActiveScenarioData.EventList[i];
            string[] str = data.ToString().Split('\t');

            if (str[0].Contains("#showNameInput"))
            {
                ShowInputNameIndex = i;
            }
        }

        ScenarioUIMgr.Instance.StartScenario(StoryQuestScenarioPlay);
        ActiveScenarioBreak = false;
        ActiveScenarioPause = false;
        DelayTime = 0.0f;
    }

    private bool CheckScenarioScene()
    {
        bool result = false;

        return result;
    }

    public void GetScenarioDataList()
    {
        ScenarioDataList = ScenarioDataMgr.Instance.GetScenarioDataList();
    }


    bool TriggerCheck(List<string> trigger)
    {
        bool result = false;

        if (trigger.Count == 0)
        {
            return true;
        }

        for (int i = 0; i < trigger.Count; i++)
        {
            string[] costr = trigger[i].Split('\t');

            if (costr[0].Equals("#story"))
            {
                result = CheckTriggerStory(string.Empty);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#rank"))
            {
                result = CheckTriggerRank(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#level"))
            {
                result = CheckTriggerLevel(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_start"))
            {
                result = CheckTriggerStageStart(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_end"))
            {
                result = CheckTriggerStageEnd(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#game_state"))
            {
                result = CheckTriggerGameState(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_clear"))
            {
                result = CheckTriggerStageClear(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_record"))
            {
                result = CheckTriggerStageRecord(int.Parse(costr[1], NumberStyles.None));
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#event"))
            {
                result = CheckTriggerEvent(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#code"))
            {
                result = CheckTriggerCode(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#gold"))
            {
                result = CheckTriggerGold(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#oz"))
            {
                result = CheckTriggerOz(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#spirit_count"))
            {
                result = CheckTriggerSpiritCount(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#character"))
            {
                result = CheckTriggerCharacter(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_monsterid"))
            {
                result = CheckTriggerMonsterID(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_monsterkill"))
            {
                result = CheckTriggerMonsterKill(costr[1]);
                if (result == false)
                    return false;
            }

            if (costr[0].Equals("#stage_meter"))
            {
                result = CheckTriggerMeter(costr[1]);
                if (result == false)
                    return false;
            }
        }

        return result;
    }

    bool CheckTriggerStory(string story)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerRank(int rank)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerLevel(int level)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerStage(int stage)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerStageStart(int stage)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerStageEnd(int stage)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerGameState(int stage)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerStageClear(int stage)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerStageRecord(int stage)
    {
        bool result = false;

        return result;
    }

    void ActiveScenario()
    {
        if (ActiveScenarioData.EventList.Count == 0)
        {
            return;
        }

        object data = ActiveScenarioData.EventList[ScenarioEventIndex++];

        string[] str = data.ToString().Split('\t');

        if (str[0] == null)
        {
            return;
        }

        if (str[0].Contains("#charOn"))
        {
            ActiveCharOn(data.ToString());
        }
        else if (str[0].Contains("#charOff"))
        {
            ActiveCharOff(data.ToString());
        }
        else if (str[0].Contains("#imgOn"))
        {
            ActiveImgOn(data.ToString());
        }
        else if (str[0].Contains("#imgOff"))
        {
            ActiveImgOff(data.ToString());
        }
        else if (str[0].Equals("#textBgOn"))
        {
            ActiveTextBgOn();
        }
        else if (str[0].Equals("#textBgOff"))
        {
            ActiveTextBgOff();
        }
        else if (str[0].Equals("#textShakeOn"))
        {
            ActiveTextShakeOn(data.ToString());
        }
        else if (str[0].Equals("#textShakeOff"))
        {
            ActiveTextShakeOff();
        }
        else if (str[0].Contains("#text"))
        {
            ClickEventTime = 0f;
            ActiveScenarioBreak = true;
            ActiveText(data.ToString());
        }
        else if (str[0].Contains("#soundVcOff"))
        {
            ActiveVoiceOff(data.ToString());
        }
        else if (str[0].Contains("#soundVc"))
        {
            ActiveVoice(data.ToString());
        }
        else if (str[0].Contains("#voiceVolume"))
        {
            ActiveVoiceVolume(data.ToString());
        }
        else if (str[0].Contains("#soundBgOff"))
        {
            ActiveSoundBGOff(data.ToString());
        }
        else if (str[0].Contains("#soundBg"))
        {
            ActiveSoundBG(data.ToString());
        }
        else if (str[0].Contains("#stop"))
        {
            ActiveScenarioPause = true;
            ActiveStop(data.ToString());
        }
        else if (str[0].Equals("#lockBg"))
        {
            ActiveLockBg();
        }
        else if (str[0].Equals("#unlockBg"))
        {
            ActiveUnLockBg();
        }
        else if (str[0].Equals("#button"))
        {
            ActiveEventButton(data.ToString());
        }
        else if (str[0].Equals("#bgOn"))
        {
            ActiveScenesOn(data.ToString());
        }
        else if (str[0].Equals("#bgOff"))
        {
            ActiveScenesOff(data.ToString());
        }
        else if (str[0].Equals("#stageTitle"))
        {
            ActiveStageTitle(data.ToString());
        }
        else if (str[0].Equals("#centerItemOn"))
        {
            ActiveCenterItemOn(data.ToString());
        }
        else if (str[0].Equals("#centerItemOff"))
        {
            ActiveCenterItemOff(data.ToString());
        }
        else if (str[0].Equals("#bgFlash"))
        {
            ActiveScenesFlash(data.ToString());
        }
        else if (str[0].Equals("#code"))
        {
            ActiveScenarioPause = true;
            ActiveEventCode(data.ToString());
        }
        else if (str[0].Equals("#skipOn"))
        {
            ActiveSkipOn();
        }
        else if (str[0].Equals("#skipOff"))
        {
            ActiveSkipOff();
        }
        else if (str[0].Equals("#pauseOn"))
        {
            ActivePauseOn();
        }
        else if (str[0].Equals("#pauseOff"))
        {
            ActivePauseOff();
        }
        else if (str[0].Equals("#startGame"))
        {
            ActiveStartGame(data.ToString());
        }
        else if (str[0].Equals("#goLobby"))
        {
            ActiveGoLobby();
        }
        else if (str[0].Equals("#wait"))
        {
            ActiveDelayTime(data.ToString());
        }
        else if (str[0].Contains("#tweenOn"))
        {
            ActiveTweenOn(data.ToString());
        }
        else if (str[0].Equals("#imgFadeTime"))
        {
            ActiveImgFadeTime(data.ToString());
        }
        else if (str[0].Equals("#showNameInput"))
        {
            ActiveNameInput();
        }
        else if (str[0].Contains("#end"))
        {
            ClearScenarioFile();
            if (StoryQuestScenarioPlay == true)
            {
                bool completed = GameManager.instance.questManager.StoryQuestCompleted();
                if (completed == true) // 스토리 퀘스트 완료
                {
                    ActiveScenarioIndex = -1;
                    return;
                }
                else // 못탰음
                {
                    StoryQuestScenarioPlay = false;
                }
            }

            ActiveScenarioIndex = -1;
            ActiveScenarioBreak = false;
            ActiveScenarioPause = false;
            ScenarioUIMgr.Instance.EndScenario();
        }
    }

    public void DeactiveScenario()
    {
        ActiveScenarioIndex = -1;
        ActiveScenarioPause = false;
        ActiveScenarioBreak = false;
        StoryQuestScenarioPlay = false;

        int missionID = ActiveScenarioData.CutSceneMission;
        float duration = ActiveScenarioData.CutSceneDuration;

        if (missionID != 0)
        {
            PlayCutScene(missionID, duration);
        }
        else
        {
            ScenarioUIMgr.Instance.EndScenario();
        }
    }

    public void OnClick()
    {
        if (ActiveScenarioPause == true)
            return;

        if (DelayTime > 0.0f)
            return;

        if (ScenarioScript_Text.isCompleteText() == false)
        {
            ScenarioScript_Text.CompleteText();
            ScenarioUIMgr.Instance.OnClickSetActiveNow();
        }
        else
        {
            ActiveScenarioBreak = false;
            ActiveVoiceOff(string.Empty);
            ScenarioUIMgr.Instance.ActiveTextOff();
        }
    }

    void ClearScenarioFile()
    {
        if (ActiveScenarioIndex != -1)
        {
            GameManager.instance.playerData.AddClearedScenario(ActiveScenarioData.FileName);
            if (ApiClient.instance.loggedIn == true)
                GameManager.instance.playerData.SavePlayerDataToXML();

            string bgmName = ScenarioScript_SoundVC.GetbeforeName();
            if (string.IsNullOrEmpty(bgmName) == false)
            {
                CameraController.camera3d.SoundFadeIn(bgmName, 0.2f, 1f);
                ScenarioScript_SoundVC.SetbeforeName(null);
            }
        }
    }

    void SkipScenario()
    {
    }

    public void OnSkip()
    {
        if (ScenarioUIMgr.Instance.CanSkip() == false)
            return;

        if (ShowInputNameIndex != -1 && LoginModeController.NeedToEnterAccountName() == true && (ScenarioEventIndex - 1) < ShowInputNameIndex)
        {
            ScenarioEventIndex = ShowInputNameIndex;
            ActiveScenario();
            return;
        }

        SkipScenario();
        ClearScenarioFile();
        if (StoryQuestScenarioPlay == true)
        {
            bool completed = GameManager.instance.questManager.StoryQuestCompleted();
            if (completed == true) // 스토리 퀘스트 완료
            {
                DelayTime = 0f;
                ActivePauseOff();

                return;
            }
            else // 못탰음
            {
                StoryQuestScenarioPlay = false;
            }
        }

        ActiveScenarioIndex = -1;
        ActiveScenarioBreak = true;
        ScenarioUIMgr.Instance.OnSkip();
    }

	public void ResetScenario()
	{
        StoryQuestScenarioPlay = false;
        ActiveScenarioIndex = -1;
		ActiveScenarioBreak = true;
	}

    public void SetAutoPlay(bool inAuto)
    {
        AutoPlay = inAuto;
        if (ScenarioScript_Text.isCompleteText() == true)
        {
            OnClick();
        }
    }

    public void OnCompleteText()
    {
        if (AutoPlay == true)
        {
            if ((WindowManager.instance != null) && (WindowManager.instance.IsActiveWindow<WindowReward>() == true))
            {
                return;
            }

            StartCoroutine(CoAutoPlay());
        }
    }
    IEnumerator CoAutoPlay()
    {
        var startTime = RealTime.time;
        yield return new WaitUntil(() =>
        {
            if (RealTime.time - startTime > 1f)
                return true;

            return false;
        });

        OnClick();
    }

    void ActiveCharOn(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        int len = 0;
        for (int i = dataset.Length - 1; i >= 0; i--)
        {
            if (dataset[i] == string.Empty)
                len++;
            else
                break;
        }
        if (len > 0)
        {
            string[] temp = new string[dataset.Length - len];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = dataset[i];
            }
            dataset = null;
            dataset = (string[])temp.Clone();
        }

        sCharacterDataSet set = new sCharacterDataSet();

        string[] str2 = dataset[1].ToString().Split('#');
        string setKey = str2[0];

        string powerValue = string.Empty;

        if (setKey.Contains("@")) // Char_XXXXX@PowerValue
        {
            var strArr = setKey.Split('@');
            setKey = strArr[0];
            powerValue = strArr[1];
        }

        if (setKey == "Char_Leader")
        {
            var data2 = GameManager.instance.playerData.GetLeaderCharacter();
            setKey = string.Format("Char_{0}", data2.className);

            // check is exist
            if (ScenarioDataMgr.Instance.GetCharacterDataSet(setKey, ref set) == false)
            {
                string mainClassName = data2.mainClassType.ToString();
                mainClassName = mainClassName.Substring(0, mainClassName.Length - 4); // Don't use Right(), Support xiaomi 4c
                setKey = string.Format("Char_{0}", CharacterData.ConvertName(mainClassName));
            }
        }

        if (ScenarioDataMgr.Instance.GetCharacterDataSet(setKey, ref set) == false)
        {
            return;
        }

        sDataInfo info = new sDataInfo();
        info.BooleanType2 = true;

        // Char_XXXXX#Female : 2렙은 Female + Male, Leader로 사용할 경우는 알 수 없으므로 추가 파싱
        // Char_XXXXX#Male
        string[] subStr = str2;

        info.ePos = (EPosition)int.Parse(dataset[0].Substring(7, 1), NumberStyles.None);

        if (subStr.Length > 1)
        {
            // read index 1
            var index1Arr = subStr[1].Split('@');
            if (index1Arr.Length >= 1)
            {
                info.StringType2 = index1Arr[0];
            }
            if (index1Arr.Length >= 2)
            {
                info.StringType3 = index1Arr[1];
            }
        }
        else
        {
            info.StringType3 = powerValue;
        }

        if (string.IsNullOrEmpty(info.TargetID))
            info.TargetID = set.FileName;
        info.BooleanType1 = dataset[2].ToString() == "true";

        info.StringType1 = set.Pivot;

        ScenarioUIMgr.Instance.ActiveImgOn(info);

        if (dataset.Length > 3)         // text data
        {
            if (subStr[0] == "Char_Leader")
                info.TargetID = "#LeaderName";
            else
                info.TargetID = set.NameStringKey;

            info.eSize = (ESize)int.Parse(dataset[3].ToString(), NumberStyles.None);

            if (dataset.Length > 4)
            {
                info.Text = dataset[4].ToString();
            }
            else
            {
                info.Text = "Error key =" + setKey;
            }

            if (dataset.Length > 5)
            {
                SoundManager.instance.PlayVoiceSound(dataset[5].ToString(), _voiceVolume);
            }

            if (dataset.Length > 6)
            {
                info.VectorType1.x = float.Parse(dataset[6].ToString(), CultureInfo.InvariantCulture);
            }

            ScenarioUIMgr.Instance.ActiveText(info);

            ClickEventTime = 0f;
            ActiveScenarioBreak = true;
        }
    }

    void ActiveCharOff(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        info.BooleanType2 = true;

        if (dataset[0].ToString() == "#charOff1")
        {
            info.ePos = EPosition.eLeft;
        }
        else if (dataset[0].ToString() == "#charOff2")
        {
            info.ePos = EPosition.eRight;
        }
        else if (dataset[0].ToString() == "#charOff3")
        {
            info.ePos = EPosition.eCenter;
        }

        ScenarioUIMgr.Instance.ActiveImgOff(info);
        if (dataset.Length > 1)
        {
            ScenarioUIMgr.Instance.ActiveTextOff();
        }
    }

    void ActiveImgFadeTime(string data)
    {
        string[] dataset = data.ToString().Split('\t');
        ScenarioScript_Image.SetFadeTime(float.Parse(dataset[1].ToString(), CultureInfo.InvariantCulture));
    }

    void ActiveImgOn(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();

        info.ePos = (EPosition)int.Parse(dataset[0].Substring(6, 1), NumberStyles.None);
        info.TargetID = dataset[1].ToString();
        info.IntType1 = int.Parse(dataset[2].ToString(), NumberStyles.None);
        info.IntType2 = int.Parse(dataset[3].ToString(), NumberStyles.None);
        info.BooleanType1 = dataset[4].ToString() == "true";

        if (dataset[5].ToString() == "left")
        {
            info.eDir = EDirection.eLeft;
        }
        else if (dataset[5].ToString() == "right")
        {
            info.eDir = EDirection.eRight;
        }
        else if (dataset[5].ToString() == "center")
        {
            info.eDir = EDirection.eCenter;
        }
        else if (dataset[5].ToString() == "up")
        {
            info.eDir = EDirection.eUp;
        }
        else if (dataset[5].ToString() == "down")
        {
            info.eDir = EDirection.eDown;
        }

        ScenarioUIMgr.Instance.ActiveImgOn(info);
    }

    void ActiveImgOff(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();

        if (dataset[0].ToString() == "#imgOff1")
        {
            info.ePos = EPosition.eLeft;
        }
        else if (dataset[0].ToString() == "#imgOff2")
        {
            info.ePos = EPosition.eRight;
        }
        else if (dataset[0].ToString() == "#imgOff3")
        {
            info.ePos = EPosition.eCenter;
        }
        
        ScenarioUIMgr.Instance.ActiveImgOff(info);
    }

    void ActiveText(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();

        if (dataset[0].ToString() == "#text1")
        {
            info.ePos = EPosition.eLeft;
        }
        else if (dataset[0].ToString() == "#text2")
        {
            info.ePos = EPosition.eRight;
        }
        else if (dataset[0].ToString() == "#text3")
        {
            info.ePos = EPosition.eCenter;
        }
        info.TargetID = dataset[1].ToString();
        info.eSize = (ESize)int.Parse(dataset[2].ToString(), NumberStyles.None);
        info.Text = dataset[3].ToString();
        if (dataset.Length > 4)
        {
            info.VectorType1.x = float.Parse(dataset[4], CultureInfo.InvariantCulture);
        }

        if (dataset.Length > 5)
        {
            SetDelayTime(float.Parse(dataset[5].ToString(), CultureInfo.InvariantCulture));
        }

        ScenarioUIMgr.Instance.ActiveText(info);
    }

    void ActiveTextBgOn()
    {
        ScenarioUIMgr.Instance.ActiveTextBgOn();
    }

    void ActiveTextBgOff()
    {
        ScenarioUIMgr.Instance.ActiveTextBgOff();
    }

    void ActiveTextShakeOn(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        float power = -1.0f;
        if (dataset.Length > 1)
        {
            power = float.Parse(dataset[1].ToString(), CultureInfo.InvariantCulture);
        }

        ScenarioUIMgr.Instance.ActiveTextShakeOn(power);
    }

    void ActiveTextShakeOff()
    {
        ScenarioUIMgr.Instance.ActiveTextShakeOff();
    }

    void ActiveVoice(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        info.StringType1 = dataset[1].ToString();
        SoundManager.instance.PlayVoiceSound(dataset[1].ToString(), _voiceVolume);
    }

    void ActiveVoiceOff(string data)
    {
        SoundManager.instance.StopVoiceSound();
    }

    void ActiveVoiceVolume(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        _voiceVolume = float.Parse(dataset[1].ToString(), CultureInfo.InvariantCulture);
    }

    void ActiveSoundBG(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        float fadeInDuration = float.Parse(dataset[2], CultureInfo.InvariantCulture);
        float keepingDuration = float.Parse(dataset[3], CultureInfo.InvariantCulture);
        SoundManager.instance.PlayBgm(dataset[1], fadeInDuration, keepingDuration, true);
    }

    void ActiveSoundBGOff(string data)
    {
        SoundManager.instance.StopBgm(true);
    }

    void ActiveDelayTime(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        DelayTime = float.Parse(dataset[1].ToString(), CultureInfo.InvariantCulture);
    }

    void ActiveTweenOn(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();

        info.ePos = (EPosition)int.Parse(dataset[0].Substring(8, 1), NumberStyles.None);

        ScenarioUIMgr.Instance.ActiveTweenOn(info, dataset);
    }

    void ActiveStop(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        ScenarioUIMgr.Instance.ActiveStop(int.Parse(dataset[1].ToString(), NumberStyles.None));
    }

    void ActiveStartGame(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        ScenarioMsgMgr.Instance.ActiveStartGame(int.Parse(dataset[1].ToString(), NumberStyles.None));
    }

    bool CheckTriggerEvent(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerCode(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerGold(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerOz(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerSpiritCount(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerCharacter(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerMonsterID(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerMonsterKill(string msg)
    {
        bool result = false;

        return result;
    }

    bool CheckTriggerMeter(string msg)
    {
        bool result = false;

        return result;
    }

    public void SetCurrentPlayCode(ETriggerCode code)
    {
    }

    void ActiveLockBg()
    {
        ScenarioUIMgr.Instance.ActiveLockBg();
    }

    void ActiveUnLockBg()
    {
        ScenarioUIMgr.Instance.ActiveUnLockBg();
    }

    void ActiveEventButton(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        info.StringType1 = dataset[1].ToString();
        info.StringType2 = dataset[2].ToString();
        info.IntType1 = int.Parse(dataset[3].ToString(), NumberStyles.None);
        info.IntType2 = int.Parse(dataset[4].ToString(), NumberStyles.None);

        ScenarioUIMgr.Instance.ActiveEventButton(info);
    }

    void ActiveScenesOn(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        info.TargetID = dataset[1].ToString();
        if (dataset.Length > 2)
        {
            info.VectorType1.x = float.Parse(dataset[2], CultureInfo.InvariantCulture);
        }
        if (dataset.Length > 3)
        {
            info.BooleanType1 = int.Parse(dataset[3]) == 1 ? true : false;
        }

        ScenarioUIMgr.Instance.ActiveScenesOn(info);
    }

    void ActiveScenesOff(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        if (dataset.Length > 1)
        {
            info.VectorType1.x = float.Parse(dataset[1], CultureInfo.InvariantCulture);
        }

        ScenarioUIMgr.Instance.ActiveScenesOff(info);
    }

    void ActiveStageTitle(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        info.Text = dataset[1].ToString();

        ScenarioUIMgr.Instance.ActiveStageTitle(info);
    }

    void ActiveCenterItemOn(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        info.TargetID = dataset[1].ToString();
        if (dataset.Length > 2)
        {
            info.VectorType1.x = float.Parse(dataset[2], CultureInfo.InvariantCulture);
        }
        if (dataset.Length > 3)
        {
            info.VectorType1.y = float.Parse(dataset[3], CultureInfo.InvariantCulture);
        }

        ScenarioUIMgr.Instance.ActiveCenterItemOn(info);
    }

    void ActiveCenterItemOff(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        if (dataset.Length > 1)
        {
            info.VectorType1.x = float.Parse(dataset[1], CultureInfo.InvariantCulture);
        }

        ScenarioUIMgr.Instance.ActiveCenterItemOff(info);
    }

    void ActiveScenesFlash(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        sDataInfo info = new sDataInfo();
        if (dataset.Length > 1)
        {
            info.VectorType1.x = float.Parse(dataset[1], CultureInfo.InvariantCulture);
        }
        if (dataset.Length > 2)
        {
            info.VectorType1.y = float.Parse(dataset[2], CultureInfo.InvariantCulture);
        }
        if (dataset.Length > 3)
        {
            info.VectorType1.z = float.Parse(dataset[3], CultureInfo.InvariantCulture);
        }

        ScenarioUIMgr.Instance.ActiveScenesFlash(info);
    }

    void ActiveEventCode(string data)
    {
        string[] dataset = data.ToString().Split('\t');

        ScenarioMsgMgr.Instance.SetEventCode((ETriggerCode)int.Parse(dataset[1].ToString(), NumberStyles.None));
    }

    void ActiveSkipOn()
    {
        ScenarioUIMgr.Instance.ActiveSkipOn();
    }

    void ActiveSkipOff()
    {
        ScenarioUIMgr.Instance.ActiveSkipOff();
    }

    void ActivePauseOn()
    {
        TimerManager.instance.timeScale = 0f;
    }

    void ActivePauseOff()
    {
        TimerManager.instance.timeScale = 1f;
    }

    void ActiveGoLobby()
    {
    }

    void ActiveNameInput()
    {
        if ( LoginModeController.NeedToEnterAccountName() == true )
        {
            ScenarioUIMgr.Instance.ActiveNameInput(true);
            ActiveScenarioPause = true;            
        }
    }

    void PlayCutScene(int missionID, float duration)
    {
        WindowManager.instance.SaveLastMainWindowID(WindowManager.instance.GetCurrentMainWindowID());

        StartCoroutine(CrtPlayCutScene(missionID, duration));  
    }

    IEnumerator CrtPlayCutScene(int missionID, float duration)
    {
        SoundManager.instance.StopVoiceSound();
        ScenarioUIMgr.Instance.PlayLastPlayingDefinedBgm();

        yield return GameUtility.PrepareLoadingScene(false);

        QuestManager.instance.GotoBattleCutScene(missionID, duration);
    }
}
