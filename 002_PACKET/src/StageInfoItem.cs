/*
 * Drives one stage node on an NGUI stage map from a QuestInfo record. SetStageInfo is the entry
 * point. It decides whether the node is open or locked from the quest's progress, then picks the
 * visible type root and its Open or Close child, names the element icon sprites, fills the star
 * box, sets the localized title, spawns the boss sprite prefab and resizes the collider. Child
 * objects are found by path under this transform through lazily cached properties, so the prefab's
 * hierarchy names and slot order matter. The line-box strip is set separately through
 * SetLineBoxVisible; for available quests it starts a timed sprite wave that Update steps and
 * OnDisable stops.
 */
using UnityEngine;
using System;

public class StageInfoItem : MonoBehaviour
{
    /// <summary>
    /// One child of the LineBox object, captured when uiLineBoxList is first built.
    /// </summary>
    public class LineObject
    {
        /// <summary>
        /// Position of this box in the off, effect, on sprite cycle. It is kept within 0 to
        /// spriteMax minus 1 by Update and is used directly as an index into spriteName.
        /// </summary>
        public int CheckValue;
        public UISprite Sprite;
        public Transform transform;
        /// <summary>
        /// Copy of the child's activeSelf at capture time; nothing here refreshes it afterwards.
        /// </summary>
        public bool isActive;
    }

    /// <summary>
    /// Number of line sprites in the cycle; it sizes spriteName and is the wrap point for
    /// CheckValue.
    /// </summary>
    private const int spriteMax = 3;
    private GameObject[]        _stageTypeObj;          // 스테이지 타입에 따른 아이템
    private GameObject[]        _stageTypeOpenObj;      // 스테이지 타입에 따른 활성화 아이템
    private GameObject[]        _stageTypeCloseObj;     // 스테이지 타입에 따른 비활성화 아이템
    private UIButtonMessage     _uiButtonMsg;           // 버튼메시지 
    private UIButton            _uiButton;              // 버튼
    private GameObject          _iconSelectObj;         // 선택선
    private GameObject          _storyTitleBoxObj;      // 스토리 타이틀 BOX
    private GameObject          _stageTitleBoxObj;      // 스테이지 타이틀 BOX
    private GameObject          _stageCharEffectObj;    // 스테이지 효과
    private UILabel             _uiStageTitle;          // 스테이지 타이틀 텍스트
    private GameObject          _lineBoxObj;            // 라인 박스 파렌트
    private LineObject[]        _uiLineBoxList;         // 라인 박스 배열
    private UI_EffectRenderQueue _monsterRenderQueue;   // 보스 몬스터 렌더큐
    private GameObject          _monsterObj;            // 보스 몬스터
    private BoxCollider         _boxCollider;           // 콜라이더
    /// <summary>
    /// Seconds that must build up in _deltaTime before Update advances the line wave by one step.
    /// </summary>
    private float _checkTime = 0.2f;                    // 체크 타임
    private string[] _spriteName;                       // 스테이지 라인 박스 이미지 이름
    private bool                _isStageOpen;           // 스테이지가 오픈여부 
    /// <summary>
    /// Last record passed to SetStageInfo; nothing in this class clears it.
    /// </summary>
    public  QuestInfo _questInfo;                       // 스테이지에 들어가는 퀘스트 정보

    /// <summary>
    /// True only while a line wave runs. SetLineBoxVisible sets it for ABLE or PROCESS and clears
    /// it on every other call, and OnDisable also clears it.
    /// </summary>
    private bool _IsLineEffect = false;
    /// <summary>
    /// Time accumulated since the last wave step; it is reset to zero after each step, so any time
    /// beyond _checkTime is dropped.
    /// </summary>
    private float _deltaTime = 0f;
    /// <summary>
    /// Box that starts a new cycle on the next wave step; it wraps back to 0 after the last box.
    /// </summary>
    private int _checkLineBoxIndex = 0;


    /// <summary>
    /// Type roots in the slot order used by GetStageTypeObjIndexByQuestType: 0 Stage, 1 Stroy, 2
    /// Hidden, 3 Boss. The array is built and cached only when all four children exist; otherwise
    /// null is returned and the lookup is repeated on the next access.
    /// </summary>
    public GameObject[] stageTypeObj
    {
        get
        {
            if (_stageTypeObj == null)
            {
                Transform tranStageObj = this.transform.Find("Stage");
                Transform tranHiddenObj = this.transform.Find("Hidden");
                Transform tranStoryObj = this.transform.Find("Stroy");
                Transform tranBossObj = this.transform.Find("Boss");
                if (tranStageObj == null || tranHiddenObj == null || tranStoryObj == null || tranBossObj == null)
                    return null;
                else
                {
                    // The slot order differs from the Find order above; the slots must match the
                    // Open and Close arrays and the quest-type mapping.
                    _stageTypeObj = new GameObject[4];
                    _stageTypeObj[0] = tranStageObj.gameObject;
                    _stageTypeObj[1] = tranStoryObj.gameObject;
                    _stageTypeObj[2] = tranHiddenObj.gameObject;
                    _stageTypeObj[3] = tranBossObj.gameObject;
                }
            }
            return _stageTypeObj;
        }
    }


    public GameObject[] stageTypeOpenObj
    {
        get
        {
            if (_stageTypeOpenObj == null)
            {
                // Uses the same four-child rule as stageTypeObj, applied to each type's Open
                // child. The slot order must stay the same so that one index selects a matching
                // root, Open and Close object.
                if (this.transform.Find("Stage/Open") == null ||
                    this.transform.Find("Hidden/Open") == null ||
                    this.transform.Find("Stroy/Open") == null ||
                    this.transform.Find("Boss/Open") == null)
                        return null;
                else
                {
                    _stageTypeOpenObj = new GameObject[4];
                    _stageTypeOpenObj[0] = this.transform.Find("Stage/Open").gameObject;
                    _stageTypeOpenObj[1] = this.transform.Find("Stroy/Open").gameObject;
                    _stageTypeOpenObj[2] = this.transform.Find("Hidden/Open").gameObject;
                    _stageTypeOpenObj[3] = this.transform.Find("Boss/Open").gameObject;
                }
            }
            return _stageTypeOpenObj;
        }
    }


    /// <summary>
    /// Close counterpart of stageTypeOpenObj, with the same slot order and the same null rule.
    /// </summary>
    public GameObject[] stageTypeCloseObj
    {
        get
        {
            if (_stageTypeCloseObj == null)
            {
                if (this.transform.Find("Stage/Close") == null ||
                    this.transform.Find("Hidden/Close") == null ||
                    this.transform.Find("Stroy/Close") == null ||
                    this.transform.Find("Boss/Close") == null)
                        return null;
                else
                {
                    _stageTypeCloseObj = new GameObject[4];
                    _stageTypeCloseObj[0] = this.transform.Find("Stage/Close").gameObject;
                    _stageTypeCloseObj[1] = this.transform.Find("Stroy/Close").gameObject;
                    _stageTypeCloseObj[2] = this.transform.Find("Hidden/Close").gameObject;
                    _stageTypeCloseObj[3] = this.transform.Find("Boss/Close").gameObject;
                }
            }
            return _stageTypeCloseObj;
        }
    }


    public UIButtonMessage uiButtonMsg
    {
        get
        {
            if (_uiButtonMsg == null)
            {
                // Unlike uiButton, this property adds a UIButtonMessage when none exists, so
                // reading it can change the GameObject.
                _uiButtonMsg = gameObject.GetComponent<UIButtonMessage>();

                if (_uiButtonMsg == null)
                {
                    _uiButtonMsg = gameObject.AddComponent<UIButtonMessage>();
                }
            }

            return _uiButtonMsg;
        }
    }


    public UIButton uiButton
    {
        get
        {
            if (_uiButton == null)
            {
                _uiButton = GetComponent<UIButton>();
            }

            return _uiButton;
        }
    }

    
    /// <summary>
    /// Like the single-child lookups that follow, this caches only a child that was found; a
    /// missing child gives null and is searched for again next time.
    /// </summary>
    public GameObject iconSelectObj
    {
        get
        {
            if (_iconSelectObj == null)
            {
                Transform tran = this.transform.Find("IconSelect");
                if (tran == null) 
                    return null;
                else
                    _iconSelectObj = tran.gameObject;
            }
            return _iconSelectObj;
        }
    }


    public GameObject storyTitleBoxObj
    {
        get
        {
            if (_storyTitleBoxObj == null)
            {
                Transform tran = this.transform.Find("StoryTitleBox");
                if (tran == null)
                    return null;
                else
                    _storyTitleBoxObj = tran.gameObject;
            }
            return _storyTitleBoxObj;
        }
    }


    public GameObject stageTitleBoxObj
    {
        get
        {
            if (_stageTitleBoxObj == null)
            {
                Transform tran = this.transform.Find("Titlebox");
                if (tran == null)
                    return null;
                else
                    _stageTitleBoxObj = tran.gameObject;
            }
            return _stageTitleBoxObj;
        }
    }


    public GameObject stageCharEffectObj
    {
        get
        {
            if (_stageCharEffectObj == null)
            {
                Transform tran = this.transform.Find("CharEffect");
                if (tran == null)
                    return null;
                else
                    _stageCharEffectObj = tran.gameObject;
            }
            return _stageCharEffectObj;
        }
    }


    public UILabel uiStageTitle
    {
        get
        {
            if (_uiStageTitle == null)
            {
                // The title label lives under the same Titlebox object that stageTitleBoxObj
                // returns.
                Transform tran = this.transform.Find("Titlebox/Title");
                if (tran == null)
                    return null;
                else
                    _uiStageTitle = tran.GetComponent<UILabel>();
            }
            return _uiStageTitle;
        }
    }


    public GameObject lineBoxObj
    {
        get
        {
            if (_lineBoxObj == null)
            {
                Transform tran = this.transform.Find("LineBox");
                if (tran == null)
                    return null;
                else
                    _lineBoxObj = tran.gameObject;
            }
            return _lineBoxObj;
        }
    }


    /// <summary>
    /// Builds one LineObject per LineBox child, in sibling order, on first access. Children added
    /// or reordered later are not reflected because the array stays cached. Sprite is null for a
    /// child without a UISprite.
    /// </summary>
    public LineObject[] uiLineBoxList
    {
        get
        {
            if (_uiLineBoxList == null)
            {
                Transform tran = this.transform.Find("LineBox");
                if ( tran == null)
                    return null;
                else 
                {
                    _uiLineBoxList = new LineObject[tran.transform.childCount];
                    for (int i = 0; i < tran.transform.childCount; i++)
                    {
                        _uiLineBoxList[i] = new LineObject();
                        _uiLineBoxList[i].CheckValue = 0;
                        _uiLineBoxList[i].Sprite = tran.transform.GetChild(i).GetComponent<UISprite>();
                        _uiLineBoxList[i].transform = tran.transform.GetChild(i);
                        _uiLineBoxList[i].isActive = tran.transform.GetChild(i).gameObject.activeSelf;
                    }
                }
            }
            return _uiLineBoxList;
        }
    }

    
    /// <summary>
    /// This and monsterObj resolve the same Boss/Monster child; one returns its render-queue
    /// component, the other its GameObject.
    /// </summary>
    UI_EffectRenderQueue monsterRenderQueue
    {
        get
        {
            if (_monsterRenderQueue == null)
            {
                Transform tran = this.transform.Find("Boss/Monster");
                if (tran == null)
                    return null;
                else
                    _monsterRenderQueue = tran.GetComponent<UI_EffectRenderQueue>();
            }

            return _monsterRenderQueue;            
        }
    }


    GameObject monsterObj
    {
        get
        {
            if (_monsterObj == null)
            {
                Transform tran = this.transform.Find("Boss/Monster");
                if (tran == null)
                    return null;
                else
                    _monsterObj = tran.gameObject;
            }
            
            return _monsterObj;
        }
    }


    BoxCollider boxCollider
    {
        get
        {
            if (_boxCollider == null)
            {
                _boxCollider = transform.GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }


    /// <summary>
    /// Maps each CheckValue to a sprite: 0 off, 1 effect, 2 on. Reordering these changes what each
    /// step of the wave shows.
    /// </summary>
    public string[] spriteName
    {
        get
        {
            if (_spriteName == null)
            {
                _spriteName = new string[spriteMax];

                _spriteName[0] = "icon_stageline_off";
                _spriteName[1] = "icon_stageline_effet";
                _spriteName[2] = "icon_stageline_on";
            }

            return _spriteName;
        }
    }

    /// <summary>
    /// Stops the wave when the node is disabled. The counters are kept, and a new SetLineBoxVisible
    /// call with ABLE or PROCESS is needed to restart it.
    /// </summary>
    void OnDisable()
    {
        _IsLineEffect = false;
    }

    /// <summary>
    /// Steps the line wave once per _checkTime. Each box still mid-cycle, plus the box at
    /// _checkLineBoxIndex, moves one sprite along and wraps to off after on. With three boxes: step
    /// 1 sets box 0 to effect; step 2 sets box 0 to on and box 1 to effect; step 3 sets box 0 off,
    /// box 1 on and box 2 to effect; step 4 starts box 0 again.
    /// </summary>
    void Update()
    {
        if( _IsLineEffect == false )
            return;

        _deltaTime += Time.deltaTime;
        if( _deltaTime < _checkTime )
            return;

        for(int i = 0 ; i < uiLineBoxList.Length ; i++)
        {
            // A box joins the wave when the pointer reaches it and keeps advancing while
            // CheckValue is nonzero, so it leaves the wave only after wrapping back to 0.
            if ( _checkLineBoxIndex == i || uiLineBoxList[i].CheckValue != 0 )
            {
                uiLineBoxList[i].CheckValue++;
                if (uiLineBoxList[i].CheckValue >= spriteMax)
                    uiLineBoxList[i].CheckValue = 0;
            }

            // Every box's sprite is rewritten on each step, including idle boxes, which stay on
            // the off sprite.
            uiLineBoxList[i].Sprite.spriteName = spriteName[uiLineBoxList[i].CheckValue];
        }

        _checkLineBoxIndex++;
        if( _checkLineBoxIndex >= uiLineBoxList.Length)
            _checkLineBoxIndex = 0;
        _deltaTime = 0f;
    }


    /// <summary>
    /// Maps a quest type to its slot in the type arrays: STORY 1, NORMAL 0, MIDDLEBOSS and BOSS
    /// share 3, CHAPTERNEST 2, and any other value falls back to 0.
    /// </summary>
    int GetStageTypeObjIndexByQuestType(QuestType type)
    {
        int nIndex = 0;

        switch (type)
        {
            case QuestType.STORY:
                nIndex = 1;
                break;
            case QuestType.NORMAL:
                nIndex = 0;
                break;
            case QuestType.MIDDLEBOSS:
                nIndex = 3;
                break;
            case QuestType.BOSS:
                nIndex = 3;
                break;
            case QuestType.CHAPTERNEST:
                nIndex = 2;
                break;
        }
        return nIndex;
    }


    /// <summary>
    /// Enables the button only when open and shows just the mapped type root, hiding the other
    /// three. Inside the shown root it turns on Open or Close; the hidden roots' Open and Close
    /// children are left as they were.
    /// </summary>
    void SetStageType(QuestType type , bool IsOpen)
    {
        if (IsOpen)
        {
            uiButton.enabled = true;
        }
        else
        {
            uiButton.enabled = false;
        }

        int nIndex = GetStageTypeObjIndexByQuestType( type );
        for (int i = 0; i < stageTypeObj.Length; i++)
        {
            if (nIndex == i)
            {
                stageTypeObj[i].SetActive(true);
                if (IsOpen)
                {
                    stageTypeOpenObj[i].SetActive(true);
                    stageTypeCloseObj[i].SetActive(false);
                }
                else
                {
                    stageTypeOpenObj[i].SetActive(false);
                    stageTypeCloseObj[i].SetActive(true);
                }
            }
            else
            {
                stageTypeObj[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Shows the title box when it exists and treats strTitle as a localization key for the label;
    /// any missing object is skipped.
    /// </summary>
    void SetTitleBox(QuestType type , string strTitle , bool IsOpen)
    {
        if (stageTitleBoxObj != null)
        {
            stageTitleBoxObj.SetActive(true);
        }

        if (uiStageTitle != null)
        {            
            uiStageTitle.SetTextByLocalizedString(strTitle);
        }
    }

    /// <summary>
    /// The wave is stopped first, so every call ends a wave already running. When shown, LOCKED
    /// paints all boxes off and CLEARED paints all on. ABLE or PROCESS zeroes each counter and
    /// starts the wave, whose first visible change comes after _checkTime. Any other value leaves
    /// the sprites as they were.
    /// </summary>
    public void SetLineBoxVisible(bool IsVisible, QuestProcess proc = QuestProcess.LOCKED)
    {
        _IsLineEffect = false;

        if (IsVisible == true)
        {
            lineBoxObj.SetActive(true);
            switch (proc)
            {
                case QuestProcess.LOCKED:
                    {
                        for (int i = 0; i < uiLineBoxList.Length; i++)
                            uiLineBoxList[i].Sprite.spriteName = "icon_stageline_off";
                    }
                    break;
                case QuestProcess.CLEARED:
                    {
                        for (int i = 0; i < uiLineBoxList.Length; i++)
                            uiLineBoxList[i].Sprite.spriteName = "icon_stageline_on";
                    }
                    break;
                case QuestProcess.ABLE:
                case QuestProcess.PROCESS:
                    {
                        for (int i = 0; i < uiLineBoxList.Length; i++)
                        {
                            uiLineBoxList[i].CheckValue = 0;
                        }

                        _checkLineBoxIndex = 0;
                        _IsLineEffect = true;
                    }
                    break;
            }
        }
        else
        {
            lineBoxObj.SetActive(false);
        }
    }


    /// <summary>
    /// Story quests pass false; all other types pass true with the quest's elemental type.
    /// </summary>
    void SetEffectVisible(QuestType type, QuestInfo data)
    {
        if (data.questType == QuestType.STORY)
        {
            SetEffectVisible(false);
        }
        else
        {
            SetEffectVisible(true, data.elementalType);
        }
    }


    void SetEffectVisible(bool IsVisible, ElementalType elemtalType = ElementalType.VOID)
    {
    }


    /// <summary>
    /// Lights stars only for open quests. The star total is the number of clear ranks with clear
    /// above zero, and stars are lit from Star1 upward, so clears on ranks 1 and 3 light Star1 and
    /// Star2. Closed quests turn each listed star off. Stars beyond the rank list's count are not
    /// touched.
    /// </summary>
    void SetStarIconBox(GameObject typeObj , QuestInfo data, bool IsOpen)
    {
        if (data.questType == QuestType.STORY ||
            data.questType == QuestType.CHAPTERNEST)
            return;

        GameObject StarIconBoxObj = typeObj.transform.Find("StarIconBox").gameObject;
        StarIconBoxObj.SetActive(true);

        GameObject[] starList = new GameObject[3];
        starList[0] = StarIconBoxObj.transform.Find("Star1").gameObject;
        starList[1] = StarIconBoxObj.transform.Find("Star2").gameObject;
        starList[2] = StarIconBoxObj.transform.Find("Star3").gameObject;

        int nStarCount = 0;
      
        for(int i = 0 ; i < data.questClearRankList.Count ; i++)
        {
            if (IsOpen && data.questClearRankList[i].clear > 0)
            {
                nStarCount++;
            }            
        }

        for (int i = 0; i < data.questClearRankList.Count; i++)
        {
            if (IsOpen)
            {
                starList[i].SetActive(nStarCount > i);
            }
            else
            {
                starList[i].SetActive(false);
            }
        }
    }


    /// <summary>
    /// Only open NORMAL, MIDDLEBOSS, BOSS and CHAPTERNEST quests get sprite names. Story quests and
    /// closed nodes keep whatever their Open and Close sprites already show.
    /// </summary>
    void SetOpenIcon(QuestInfo data , bool IsOpen)
    {
        if (IsOpen == false)
            return;

        int nIndex = GetStageTypeObjIndexByQuestType(data.questType);
        ElementalType elemtalType = data.elementalType;

        string resType = string.Empty;
        if (data.questType == QuestType.NORMAL)
        {
            resType = "stageicon";
        }
        else if (data.questType == QuestType.MIDDLEBOSS ||
                 data.questType == QuestType.BOSS ||
                 data.questType == QuestType.CHAPTERNEST)
        {
            resType = "stagebossicon";
        }
        else
        {
            return;
        }

        // The name is the prefix, on or off, then the lowercased element name; a NORMAL quest with
        // ElementalType.VOID gets stageicon_on_void and stageicon_off_void. Both sprites are set
        // even though only one is visible.
        stageTypeOpenObj[nIndex].GetComponent<UISprite>().spriteName = string.Format("{0}_on_{1}", resType, elemtalType.ToString().ToLower());
        stageTypeCloseObj[nIndex].GetComponent<UISprite>().spriteName = string.Format("{0}_off_{1}", resType , elemtalType.ToString().ToLower());
    }


    /// <summary>
    /// Only BOSS quests, not MIDDLEBOSS, rebuild the Boss/Monster child. The old children are
    /// destroyed first. The boss monster ID then comes from the mission table for the current quest
    /// category, and its stat record gives the name used in the FX prefab path. The loaded prefab
    /// is instantiated under monsterObj. Any null step leaves the monster slot empty.
    /// </summary>
    void SetBossInfo(QuestInfo data)
    {
        if (data.questType != QuestType.BOSS)
            return;

        // monster obj를 초기화 시킨다.
        NGUITools.DestroyChildren(monsterObj.transform);

        // 몬스터의 ID 획득
        MissionInfo missionInfo = TableManager.instance.GetTable<QuestTable>().GetMissionInfo(data.missionID);
        string strMonsterID = missionInfo.GetBossMonsterID(QuestManager.instance.currentQuestCategory);
        if (strMonsterID != null)
        {
            MonsterStat recordStat = TableManager.instance.GetTable<ActorStatTable>().GetMonsterStat(strMonsterID, 1);
            if (recordStat != null)
            {
                string strPath = string.Format("FX/FX_Prefab/UI/BossSprite/{0}" , recordStat.monsterNameStringId);
                GameObject prefab = jRes.LoadData_FX<GameObject>(strPath);
                if (prefab != null)
                {
                    GameObject fxObj = NGUITools.AddChild(monsterObj, prefab);
                    // NGUITools.AddChild resets the new child's local transform, so the prefab's
                    // own position, rotation and scale are copied back onto it.
                    fxObj.transform.localPosition = prefab.transform.localPosition;
                    fxObj.transform.localRotation = prefab.transform.localRotation;
                    fxObj.transform.localScale = prefab.transform.localScale;

                    monsterRenderQueue.Reset();
                }
            }
        }
    }


    /// <summary>
    /// Boss nodes get a taller hit area shifted upward: a center y of 50 and height of 220 cover y
    /// from -60 to 160, against -50 to 50 for other types. The width stays 150.
    /// </summary>
    void SetColliderBoxSize(QuestInfo data)
    {
        if (data.questType == QuestType.BOSS)
        {
            boxCollider.center = new Vector3(0, 50, 0);
            boxCollider.size = new Vector3(150, 220, 1);
        }
        else
        {
            boxCollider.center = new Vector3(0, 0, 0);
            boxCollider.size = new Vector3(150, 100, 1);
        }        
    }

    /// <summary>
    /// A LOCKED quest marks the node closed but leaves its active state alone; any other progress
    /// opens it and activates the GameObject if needed. The data is then stored, the character
    /// effect hidden, and the helpers run in turn, with the star box skipped for STORY and
    /// CHAPTERNEST types.
    /// </summary>
    public void SetStageInfo(QuestInfo data, bool isSelect = false)
    {
        if (data.questProcess == QuestProcess.LOCKED)
        {
            _isStageOpen = false;
        }
        else
        {       
            if (this.gameObject.activeSelf == false)
            {
                this.gameObject.SetActive(true);
            }
            _isStageOpen = true;
        }

        _questInfo = data;
        stageCharEffectObj.SetActive(false);

        SetStageType(data.questType, _isStageOpen);
        SetOpenIcon(data, _isStageOpen);
        // Repeats the guard inside SetStarIconBox, so the type-root lookup runs only for types
        // that have a star box.
        if (data.questType != QuestType.STORY && data.questType != QuestType.CHAPTERNEST)
        {
            int nIndex = GetStageTypeObjIndexByQuestType(data.questType);
            SetStarIconBox(stageTypeObj[nIndex], data, _isStageOpen);
        }
        SetTitleBox(data.questType, data.questNameID, _isStageOpen);
        SetBossInfo(data);
        SetColliderBoxSize(data);
    }
}
