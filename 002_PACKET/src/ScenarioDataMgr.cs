/*
 * Loads scenario definitions from tab-separated text assets into memory when the game starts.
 * Start runs LoadScenarioDataSet first, which fills the character table and sets the text speed.
 * It then runs LoadScenario, which reads a list of scenario file names and parses each listed file
 * into an sScenarioInfo holding scene type, cut-scene values, trigger lines and event lines. After
 * loading, if any scenario was parsed, ScenarioControlMgr.Instance.GetScenarioDataList is called.
 * Other classes read the results through GetScenarioDataList and GetCharacterDataSet on the lazily
 * found or created singleton, which survives scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Globalization;

public class ScenarioDataMgr : MonoBehaviour
{
    static ScenarioDataMgr _instance;

    /// <summary>
    /// Looks for an existing component in the scene first, and only creates a new GameObject
    /// carrying one if none is found.
    /// </summary>
    public static ScenarioDataMgr Instance
    {	// read only
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(ScenarioDataMgr)) as ScenarioDataMgr;

                if (_instance == null) {
                    var obj = new GameObject("ScenarioDataMgr", typeof(ScenarioDataMgr));

                    _instance = obj.GetComponent<ScenarioDataMgr>();
                }
            }

            return _instance;
        }	// read only
    }

    List<sScenarioInfo> ScenarioDataList;
    List<string> ScenarioFileList;  //시나리오 파일 이름들을 모아놓습니다

    Dictionary<string, sCharacterDataSet> ScenarioCharacterDictionary;

    void Awake()
    {
        // Keeps the manager alive across scene loads, so the parsed scenario and character data
        // are loaded only once.
        DontDestroyOnLoad(this);
    }
    void OnDestroy()
    {
        // Clearing the static reference lets the next Instance access find or create a live
        // component instead of returning the destroyed one.
        _instance = null;
    }

    /// <summary>
    /// Both loads run synchronously before the coroutine ends; the yield break only satisfies the
    /// IEnumerator signature.
    /// </summary>
    IEnumerator Start()
    {
        LoadScenarioDataSet();
        LoadScenario();

        yield break;
    }

    // Update is called once per frame
    void Update()
    {

    }
    //-----------------------

    void Init()
    {

    }

    /// <summary>
    /// Returns the list reference itself, which is null until LoadScenario has run.
    /// </summary>
    public List<sScenarioInfo> GetScenarioDataList()
    {
        return ScenarioDataList;
    }
    /// <summary>
    /// When the key is missing, returns false and leaves data untouched; the dictionary is null
    /// until LoadScenarioDataSet runs.
    /// </summary>
    public bool GetCharacterDataSet(string charKey, ref sCharacterDataSet data)
    {
        if (ScenarioCharacterDictionary.ContainsKey(charKey))
        {
            data = ScenarioCharacterDictionary[charKey];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every line becomes one entry, blank lines included. With a null asset nothing is assigned,
    /// so the list keeps its earlier value, which is null on the first call.
    /// </summary>
    void LoadFileList(TextAsset textAsset)
    { //파일 목록 읽기    	
        if (textAsset != null)
        {
            ScenarioFileList = new List<string>();
            var reader = new StringReader(textAsset.text);
            var buffer = string.Empty;

            while ((buffer = reader.ReadLine()) != null)
            {
                ScenarioFileList.Add(buffer);
            }

            reader.Close();
        }
    }
    /// <summary>
    /// Always returns false, so the tutorial condition in LoadScenario never brings back a file
    /// that PlayerPrefs marks as read.
    /// </summary>
    bool IsTutorialFile(string name)
    {
        return false;
    }

    /// <summary>
    /// Reads lines until the [CHARACTER END] marker, so the asset must contain a [CHARACTER] block.
    /// A [MSGSPEED] block is read only if it comes before that block, because the outer loop exits
    /// right after it.
    /// </summary>
    void LoadScenarioDataSet()
    {
        ScenarioCharacterDictionary = new Dictionary<string, sCharacterDataSet>();

        TextAsset textAsset = LoadScenarioText("Xmls/Scenarios/ScenarioDataSet");
        bool findKey = false;

        if (textAsset != null)
        {
            var reader = new StringReader(textAsset.text);
            var buffer = string.Empty;

            while (true)
            {
                buffer = reader.ReadLine();
                // Turns the two-character sequence backslash-t into a real tab, so rows may be
                // written with either form.
                buffer = buffer.Replace("\\t", "\t");
                string[] data = buffer.Split('\t');
                if (data[0] == "[CHARACTER]")
                {
                    while (true)
                    {
                        buffer = reader.ReadLine();
                        data = buffer.Split('\t');

                        if (buffer == "[CHARACTER END]") { findKey = true; break; }

                        // The first row for a key creates the character entry, and later rows with
                        // the same key add patterns. For example, a second "Char_X" row
                        // contributes only its columns 1 and 2 as PatternName and FileName.
                        if (ScenarioCharacterDictionary.ContainsKey(data[0]))
                        {//추가!!
                            sCharacterPatternSet patternData = new sCharacterPatternSet();

                            patternData.PatternName = data[1];
                            patternData.FileName = data[2];

                            // sCharacterDataSet is a struct, since it is used unassigned at 136,
                            // so the indexer returns a copy. The Add still lands in the stored
                            // entry because PatternList is a shared List reference.
                            ScenarioCharacterDictionary[data[0]].PatternList.Add(patternData);
                        }
                        else
                        {
                            // Each field is assigned before Add, which the compiler requires for
                            // an unassigned struct local; data[0] through data[4] must all exist.
                            sCharacterDataSet dataSet;

                            dataSet.NameStringKey = data[1];
                            dataSet.FileName = data[2];
                            dataSet.Pivot = data[3];
                            dataSet.PortraitSpriteName = data[4];
                            dataSet.PatternList = new List<sCharacterPatternSet>();

                            ScenarioCharacterDictionary.Add(data[0], dataSet);
                        }
                    }
                }
                else if (data[0] == "[MSGSPEED]")
                {
                    while (true)
                    {
                        buffer = reader.ReadLine();
                        data = buffer.Split('\t');

                        if (buffer == "[MSGSPEED END]") { break; }

                        // The invariant culture makes "0.05" parse the same on any device locale.
                        // Each row calls SetTextSpeed, so the last row's value stays in effect.
                        float speed = float.Parse(data[0], CultureInfo.InvariantCulture);
                        ScenarioScript_Text.SetTextSpeed(speed);
                    }
                }

                if (findKey == true)
                {
                    reader.Close();
                    break;
                }

            }
        }
    }
    /// <summary>
    /// The asset is requested from jRes and then released under the same path and "None" argument
    /// before being returned. Callers read its contents immediately.
    /// </summary>
    TextAsset LoadScenarioText(string path)
    {
        TextAsset textAsset = jRes.LoadData<TextAsset>(path, "None");
        jRes.FreeData(path, "None");

        return textAsset;
    }

    /// <summary>
    /// Each listed file is parsed section by section: [SCENE], [CUTSCENE], [TRIGGER], then
    /// [SCENARIO]. A scenario is added only when a [SCENARIO] block closes with its [SCENARIO END]
    /// line; files that run out of data first are logged and dropped.
    /// </summary>
    public void LoadScenario()
    { //시나리오 읽기   
        ScenarioDataList = new List<sScenarioInfo>();

        TextAsset textAsset = LoadScenarioText("Xmls/Scenarios/ScenarioFileList");
        LoadFileList(textAsset);

        // Without a file list, ScenarioDataList stays empty and ScenarioControlMgr is not
        // notified.
        if (ScenarioFileList == null) { return; }

        string buffer = string.Empty;

        for (int i = 0; i < ScenarioFileList.Count; i++)
        {
            // A file name that already exists as a PlayerPrefs key is skipped.
            if (!PlayerPrefs.HasKey(ScenarioFileList[i].ToString()) ||
                IsTutorialFile(ScenarioFileList[i].ToString()))
            {// 이미 읽은 파일은 넘어감
             //시나리오 Trigger를 모두 읽은 후 Event를 읽도록 한다

                bool findKey = false;
                TextAsset ScenarioFile = LoadScenarioText(ScenarioFileList[i].ToString());

                if (ScenarioFile != null)
                {
                    var reader = new ByteReader(ScenarioFile); //TextAssets이라는게 있길래 해당 파일명을 Resources에 적고 로딩을 하면 된대서 해보았는데 한글 인코딩 문제가 생겨서 바이너리로 로딩하고 바이너리 리더로 읽어줍니다

                    sScenarioInfo scenarioInfo = new sScenarioInfo();

                    scenarioInfo.FileName = ScenarioFile.name;

                    while (true)
                    {
                        // Running out of data before any end marker logs the file name and drops
                        // this scenario.
                        if (reader.canRead == false)
                        {
                            GLog.Debug.LogError(string.Format("ERROR in Scenario file structure. file = {0}", ScenarioFileList[i].ToString()));
                            break;
                        }

                        buffer = reader.ReadLine();

                        if (string.IsNullOrEmpty(buffer))
                            continue;

                        buffer = buffer.Replace("\\t", "\t");
                        string[] data = buffer.Split('\t');

                        // An end marker met outside a [SCENARIO] block ends the file without
                        // adding it to the list.
                        if (data[0] == "[SCENARIO END]")
                        {
                            break;
                        }
                        else if (data[0] == "[SCENE]")//씬 당 시나리오 하나라 이렇게 해도 될 듯
                        {
                            buffer = reader.ReadLine();
                            buffer = buffer.Replace("\\t", "\t");
                            // Only the single line after [SCENE] is read, and it is converted
                            // whole to an int.
                            scenarioInfo.SceneType = NgConvert.ToInt(buffer.ToString());
                        }
                        else if (data[0] == "[CUTSCENE]")
                        {
                            buffer = reader.ReadLine();
                            buffer = buffer.Replace("\\t", "\t");
                            var strCutScene = buffer.Split('\t');

                            // Only the first two columns are used. For example, "3<tab>1.5" gives
                            // CutSceneMission 3 and CutSceneDuration 1.5, while a single column
                            // leaves the duration unchanged.
                            if (strCutScene.Length > 0)
                                scenarioInfo.CutSceneMission = int.Parse(strCutScene[0]); //컷씬 어셋번호

                            if (strCutScene.Length > 1)
                                scenarioInfo.CutSceneDuration = float.Parse(strCutScene[1], CultureInfo.InvariantCulture);
                        }
                        else if (data[0] == "[TRIGGER]")
                        {
                            // Trigger lines are stored whole after tab unescaping, blank lines
                            // included, up to [TRIGGER END].
                            scenarioInfo.TriggerList = new List<string>();

                            while (true)
                            {
                                if (reader.canRead == false)
                                {
                                    GLog.Debug.LogError(string.Format("ERROR in Scenario file in [TRIGGER]. file = {0}", ScenarioFileList[i].ToString()));
                                    break;
                                }

                                buffer = reader.ReadLine();
                                buffer = buffer.Replace("\\t", "\t");

                                if (buffer == "[TRIGGER END]") { break; }

                                scenarioInfo.TriggerList.Add(buffer);
                            }
                        }
                        else if (data[0] == "[SCENARIO]")//[SCENARIO]란 종류의 이벤트 string 타입 
                        {
                            scenarioInfo.EventList = new List<string>();

                            while (true)
                            {
                                if (reader.canRead == false)
                                {
                                    GLog.Debug.LogError(string.Format("ERROR in Scenario file in [SCENARIO]. file = {0}", ScenarioFileList[i].ToString()));
                                    break;
                                }

                                buffer = reader.ReadLine();
                                buffer = buffer.Replace("\\t", "\t");
                                data = buffer.Split('\t');

                                if (data[0] == "[SCENARIO END]")
                                {
                                    // The appended "#end" entry gives every stored event list the
                                    // same closing line.
                                    scenarioInfo.EventList.Add("#end");//다른거에서 무쪼건 이 구문으로 스크립트 끝남을 확인하기 때문에
                                    ScenarioDataList.Add(scenarioInfo);
                                    findKey = true;

                                    break;
                                }

                                //continue로 뭉뚱그리면 안될 단어: #text (여러번 해서), 이 파일 안에선 #MISSION_TRIGGER, #CODE 
                                if (data[0] != string.Empty)
                                {
                                    scenarioInfo.EventList.Add(buffer);
                                }
                            }
                        }

                        // findKey is set only by a closed [SCENARIO] block, which ends this file's
                        // outer loop.
                        if (findKey == true) { break; }
                    }
                }
            }
        }

        // ScenarioControlMgr is notified only when at least one scenario was parsed in this pass.
        if (ScenarioDataList.Count > 0)
            ScenarioControlMgr.Instance.GetScenarioDataList();
    }
}
