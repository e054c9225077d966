/*
 * Drives a training-selection window: the player picks a main class category, then a character
 * card, and sees that character's stats and a 3D preview before starting training. Awake resolves
 * UI references, builds one category check box per distinct main class, and hooks the group's
 * UpdateState callback to UpdateCharacterCard. OnEnterWindow calls InitTraining, which applies the
 * current orientation, selects the leader's category, rebuilds the cards and shows the leader.
 * Cards are pooled in _characterCardList and reused across category changes. Each card's click
 * delegate carries its CharacterData as a parameter, so clicking routes to SetCharacterInfo, which
 * refreshes the panel and the preview character.
 */
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowTraining)]
public class WindowTraining : BaseMainWindow
{
    /// <summary>
    /// Wraps one pooled card object; InitUIComponent must run before any other member, because
    /// every other method reads the references it caches.
    /// </summary>
    public class CharacterCard
    {
        #region UIComponent
        private CharacterKeyType        _characterGUID;
        private int                     _classID;

        private GameObject              _thisObj;
        private UISprite                classIcon;
        private UISprite                illust;
        private UILabel                 classNameLabel;
        private UILabel                 levelLabel;
        private GameObject              blindObject;
        private UISprite                leaderIcon;
        private UISlider                gaugeSlider;
        private UISprite                gaugeFrontSprite;
        private GameObject              selectObject;
        public UIButton                cardBtn;
        #endregion       

        /// <summary>
        /// Reused for both sprite names so each refresh builds the strings without a new builder.
        /// </summary>
        private StringBuilder _cachedString = new StringBuilder();

        public  CharacterKeyType characterGUID { get { return _characterGUID; } }
        public  int     classID         { get { return _classID; } }
        public  GameObject thisObj   { get { return _thisObj; } }

        public void InitUIComponent(GameObject inObject)
        {
            _thisObj                = inObject;
            classIcon               = inObject.transform.Find("ClassIcon").GetComponent<UISprite>();
            illust                  = inObject.transform.Find("IllustBox/Illust").GetComponent<UISprite>();
            classNameLabel          = inObject.transform.Find("InfoBox/ClassName").GetComponent<UILabel>();
            levelLabel              = inObject.transform.Find("InfoBox/Level").GetComponent<UILabel>();
            blindObject             = inObject.transform.Find("Blind").gameObject;
            gaugeSlider             = inObject.transform.Find("GaugeBox").GetComponent<UISlider>();
            // The child path "GaugeBox/fornt" is looked up exactly as spelled; renaming the prefab
            // child breaks this Find.
            gaugeFrontSprite        = inObject.transform.Find("GaugeBox/fornt").GetComponent<UISprite>();
            leaderIcon              = inObject.transform.Find("LeaderIcon").GetComponent<UISprite>();
            selectObject            = inObject.transform.Find("Select").gameObject;
            cardBtn                 = inObject.GetComponent<UIButton>();
            // With no tween target the button does not recolor anything on hover or press, leaving
            // the white/gray tint entirely to SetSelectActive.
            cardBtn.tweenTarget     = null;
        }

        public void SetActive(bool active)
        {
            thisObj.SetActive(active);
        }
        public bool GetActive()
        {
            return thisObj.activeSelf;
        }
        
        /// <summary>
        /// Besides showing the Select marker, dims the illustration, leader icon and gauge fill to
        /// gray on unselected cards so the selected one stands out.
        /// </summary>
        public void SetSelectActive(bool active)
        {
            selectObject.SetActive(active);
            if (active)
            {
                illust.color        = Color.white;
                leaderIcon.color    = Color.white;
                gaugeFrontSprite.color = Color.white;
            }
            else
            {
                illust.color        = Color.gray;
                leaderIcon.color    = Color.gray;
                gaugeFrontSprite.color = Color.gray;
            }
        }
        public bool GetSelectActive()
        {
            return selectObject.activeSelf;
        }

        /// <summary>
        /// Stores the GUID and class ID that later drive selection matching and navigator marks,
        /// then builds sprite names from the lower-cased class type, e.g. a type printing as
        /// "Knight" gives "symbol_knight" and "illustbutton_knight".
        /// </summary>
        public void SetCardInfo(CharacterData inCharacterData)
        {
            _characterGUID = inCharacterData.guid;
            _classID       = (int)inCharacterData.classType;

            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat("symbol_{0}", inCharacterData.classType.ToString().ToLower());
            classIcon.spriteName = _cachedString.ToString();

            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat("illustbutton_{0}", inCharacterData.classType.ToString().ToLower());
            illust.spriteName   = _cachedString.ToString();
            // The button's normal sprite uses the same illustration name, so the button keeps
            // showing the illustration in its normal state.
            cardBtn.normalSprite         = _cachedString.ToString();

            classNameLabel.SetTextByLocalizedString(inCharacterData.className);
            levelLabel.gameObject.SetActive(false);

            // 進捗状況
            JsonTrainingInfo info = GameManager.instance.playerData.trainingInfos.Find(x => x.ClassID == _classID);
            // With no training record for this class ID the progress gauge is hidden instead of
            // shown at zero.
            if (info == null)
            {
                gaugeSlider.gameObject.SetActive(false);
            }
            else
            {
                gaugeSlider.gameObject.SetActive(true);

                int completedCount = 0;
                for (int i = 0; i < info.SkillTraining.Count; ++i)
                {
                    if (info.SkillTraining[i].IsCompleted)
                    {
                        ++completedCount;
                    }
                }
                // Progress is the completed fraction, e.g. 3 of 4 skills done gives 0.75; the zero
                // check also keeps an empty skill list from producing 0/0.
                gaugeSlider.value = completedCount != 0 ? (float)completedCount / info.SkillTraining.Count : 0.0f;
            }

            // The leader icon is shown only on the card whose GUID matches the player's main
            // character.
            leaderIcon.gameObject.SetActive(GameManager.instance.playerData.mainCharacterGUID == inCharacterData.guid);
        }
    }
    
    /// <summary>
    /// One category check box per main class type; the same object is expected to be set up once,
    /// since the null guards keep the first references found.
    /// </summary>
    public class MainClassCategory
    {
        #region UIComponent
        private UI_CheckBox _checkBox;
        private UISprite    _OnSprite;
        private UISprite    _OffSprite;     

        private GameObject  _thisObj;
        #endregion

        private int   _mainClassType;

        public UI_CheckBox checkBox   { get { return _checkBox;     } }
        public GameObject thisObj     { get { return _thisObj;      } }
        public int mainClassType      { get { return _mainClassType;} }
        public void SetMainClassCategory(GameObject inObject, int mainClassType)
        {
            _mainClassType = mainClassType;

            if (_thisObj == null)
                _thisObj = inObject;

            if (_checkBox == null)
                _checkBox = inObject.GetComponent<UI_CheckBox>();

            if (_OnSprite == null)
                _OnSprite = inObject.transform.Find("On").GetComponent<UISprite>();

            if (_OffSprite == null)
                _OffSprite = inObject.transform.Find("Off").GetComponent<UISprite>();

            // Both On and Off sprites use the same symbol, e.g. main class type 2 gives
            // "symbol_type2"; the check box state decides which is visible.
            string symbol = string.Format("symbol_type{0}", mainClassType);
            _OnSprite.spriteName  = symbol;
            _OffSprite.spriteName = symbol;
        }
    }

    #region UIComponent
    private GameObject                  _titleBoxObj;
    private UIButton                    _backBtn;

    private GameObject                  _rightBoxObj;
    /// <summary>
    /// SetCharacterInfo writes indices 0 to 4, so the GaugeBox must have at least five slider
    /// children in this order.
    /// </summary>
    private UISlider[]                  _gaugeSlider;       // ゲージ 攻撃、防御、補助、パーツ破壊、スタン破壊
    /// <summary>
    /// Holds each star's "On" child; its length comes from the StarBox child count, and
    /// SetCharacterInfo lights the first N according to difficulty.
    /// </summary>
    private GameObject[]                _starOnObj;         // 難易度の星

    private UILabel                     _charNameLabel;     // 職業名
    private UILabel                     _charDescLabel;     // 職業説明

    private UIScrollView                _charScrollView;    // キャラクター情報スクロールビュー
    private UIGrid                      _charGrid;          // キャラクター情報スクロールビューグリッド
    private GameObject                  _characterCardPrefab;

    private UI_CheckBoxGroup            _categoryGroup;     // 各職種用カテゴリーグループ
    private GameObject                  _mainClassCategoryPrefab;
    #endregion

    /// <summary>
    /// Index 0 is the landscape camera anchor and index 1 the portrait one, both read by
    /// OnOrientationChanged.
    /// </summary>
    private Transform[]                 _cameraPos;
    private Camera                      _characterCamera;

    /// <summary>
    /// The character that the Training button starts with; set by InitTraining and by every card
    /// click through SetCharacterInfo.
    /// </summary>
    private CharacterData               _selectedCharacter;

    /// <summary>
    /// Pool that only grows; cards beyond the current category's count stay in the list but are
    /// hidden.
    /// </summary>
    private List<CharacterCard>         _characterCardList      = new List<CharacterCard>();
    private List<MainClassCategory>     _mainClassCategorydList = new List<MainClassCategory>();

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_TRAINING;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_TRAINING;
    }

    /// <summary>
    /// Always returns false, so in OnClickBackButton this step never stops the back navigation.
    /// </summary>
    public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
    {
        return false;
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitTraining();
    }

    public override string GetTutorialWindowName()
    {
        return "WINDOW_TRAINING";
    }

    /// <summary>
    /// Ignores input while the window is inactive, then tries to pop a stacked window; only when
    /// nothing was popped does it record the character menu as the last main window and return to
    /// the village.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (IsWindowActive() == false)
        {
            return;
        }

        if (HideUtilWindows(false, true))
        {
            return;
        }

        if (TryToPopWindow())
        {
            return;
        }

        WindowManager.instance.SaveLastMainWindowID(E_MAIN_WINDOW_ID.MW_CHARACTER_MENU);
		QuestManager.instance.MoveToVillage();
    }

    /// <summary>
    /// Every lookup is guarded by a null check, so a second Awake pass keeps existing references
    /// instead of searching again.
    /// </summary>
    void Awake()
    {
        {
            if( _titleBoxObj == null )
            {   _titleBoxObj    = transform.Find("Window/TopTitleBox").gameObject; }

            if( _rightBoxObj == null )
            {   _rightBoxObj    = transform.Find("Window/RightBox").gameObject; }
            
            if (_gaugeSlider == null)
            {   
                Transform parent = transform.Find("Window/RightBox/InfoBox/GaugeBox");
                if (parent != null)
                {
                    _gaugeSlider  = new UISlider[parent.childCount];
                    for (int i = 0; i < parent.childCount; i++)
                        _gaugeSlider[i] = parent.GetChild(i).GetComponent<UISlider>();
                }
            }

            if (_starOnObj == null)
            {
                Transform tr = transform.Find("Window/RightBox/InfoBox/DifficultyBox/StarBox");
                if (tr != null)
                {
                    _starOnObj = new GameObject[tr.childCount];
                    for (int i = 0; i < tr.childCount; i++)
                        _starOnObj[i] = tr.GetChild(i).Find("On").gameObject;
                }
            }
            
            if (_charNameLabel == null)
            {   _charNameLabel = transform.Find("Window/RightBox/InfoBox/NameBox/CharName").GetComponent<UILabel>(); }

            if (_charDescLabel == null)
            {   _charDescLabel = transform.Find("Window/RightBox/InfoBox/DescBox/CharDesc").GetComponent<UILabel>(); }

            if (_charScrollView == null)
            {
                _charScrollView = transform.Find("Window/RightBox/CharacterBox/Scroll View").GetComponent<UIScrollView>();
            }

            if (_charGrid == null)
            {
                _charGrid = transform.Find("Window/RightBox/CharacterBox/Scroll View/Grid").GetComponent<UIGrid>();
            }

            if (_characterCardPrefab == null)
            {
                _characterCardPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/CharacterCard");
            }

            if (_mainClassCategoryPrefab == null)
            {
                _mainClassCategoryPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/MainClassCategory");
            }

            if (_categoryGroup == null)
            {
                _categoryGroup = transform.Find("Window/RightBox/Category").GetComponent<UI_CheckBoxGroup>();
            }
        }

        // ヘッダー
        {
    		_backBtn   = transform.Find("Window/TopButton/ButtonBack").GetComponent<UIButton>();
	    	// Handlers are added only when the list is empty, which prevents duplicate back or
	    	// start callbacks if this code runs again.
	    	if( _backBtn.onClick.Count == 0 )
            {   _backBtn.onClick.Add( new EventDelegate( this, "OnClickBackButton" ) );    }
        }
        
        // トレーニング開始
        {
            UIButton startBtn = transform.Find("Window/RightBox/InfoBox/BtnTraining").GetComponent<UIButton>();
            if (startBtn != null)
            {
	    	    if( startBtn.onClick.Count == 0 )
                {   startBtn.onClick.Add( new EventDelegate( this, "OnClickTrainingButton" ) );    }
            }
        }

        // 演出用カメラポジション
        {
            if (_cameraPos == null)
            {
                // Both slots start null and stay null if the scene has no
                // "TrainingMode(Clone)/Trigger" object.
                _cameraPos = new Transform[2] { null, null };
                GameObject characterPosObj = GameObject.Find("TrainingMode(Clone)/Trigger");

                if (characterPosObj != null)
                {
                    _cameraPos[0] = characterPosObj.transform.Find("CameraPos_Landscape");
                    _cameraPos[1] = characterPosObj.transform.Find("CameraPos_Portrait");
                }
            }

            if( _characterCamera == null)
            {   
                _characterCamera = transform.Find("Window/Preview/PreviewCamera").GetComponent<Camera>(); 
                // Detaching the preview camera from the window lets it be placed at world camera
                // anchors without inheriting the UI hierarchy's transform; scale is reset to one
                // after detaching.
                _characterCamera.transform.parent = null;
                _characterCamera.transform.localScale = Vector3.one;
                _characterCamera.gameObject.SetActive(true);
            }
        }
        
        //  カテゴリ初期化
        InitCategory();

        // Assigned after InitCategory, so building the categories and selecting index 0 there does
        // not go through UpdateCharacterCard.
        _categoryGroup.UpdateState = UpdateCharacterCard;

        // トレーニングUI用情報設定
        MissionClearQuestHud.instance.screenTraining.SetSkillTrainingList(GameManager.instance.playerData.trainingInfos);
    }

    /// <summary>
    /// Subscribes while enabled and OnDisable removes the same handler, so orientation events reach
    /// only an enabled window.
    /// </summary>
    void OnEnable()
    {
        // イベント登録
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
    }

    void OnDisable()
    {
        // イベント解除
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public override void Init(object init)
    {
        int luaUIWindowID = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_TRAINING");
        EventManager.Instance.LateTriggerWindowEnter(luaUIWindowID);
    }

    void InitTraining()
    {     
        // 他の向きで出ている可能性もあるので、画面回転
        OnOrientationChanged();

        // カメラアクティブ
        _characterCamera.gameObject.SetActive(true);
        
        // 情報設定
        _selectedCharacter = GameManager.instance.playerData.GetLeaderCharacter();

        // Check box index is main class type minus one, e.g. a leader with main class type 3
        // selects index 2, matching the index + 1 comparison in SetCharacterCardList.
        _categoryGroup.SetCheckBoxState((int)_selectedCharacter.mainClassType - 1, false);

        SetCharacterCardList();

        // Shows the leader rather than the first card that SetCharacterCardList returns, so the
        // leader starts selected.
        SetCharacterInfo(_selectedCharacter);

        // ナビゲーションマークの設定
        UpdateNavigatorIcon();
    }

    /// <summary>
    /// Sorts the characters, then walks them adding one category per main class type the first time
    /// it appears, so categories follow the sorted main class order; the dictionary serves only to
    /// skip types already added.
    /// </summary>
    void InitCategory()
    {
        List<CharacterData> sortCharacterList = GameManager.instance.playerData.characterDataList;
        sortCharacterList.Sort(SortCharacterData);
        Dictionary<CharacterClassType, WindowTraining.MainClassCategory> newSpecialClassType = new Dictionary<CharacterClassType, MainClassCategory>();

        for (int i = 0; i < sortCharacterList.Count; ++i)
        {
            CharacterClassType mainClassType = sortCharacterList[i].mainClassType;
            if (newSpecialClassType.ContainsKey(mainClassType) == true)
            {   continue;   }

            // カテゴリ生成
            GameObject mainClassCategoryObj = NGUITools.AddChild(_categoryGroup.gameObject, _mainClassCategoryPrefab);
            WindowTraining.MainClassCategory newTrainingCategory = new WindowTraining.MainClassCategory();
            newTrainingCategory.SetMainClassCategory(mainClassCategoryObj, (int)sortCharacterList[i].mainClassType);
            newSpecialClassType.Add(mainClassType, newTrainingCategory);
            _categoryGroup.AddItem(newTrainingCategory.checkBox);
            _mainClassCategorydList.Add(newTrainingCategory);
        }
        _categoryGroup.SetCheckBoxState(0, false);
    }

    /// <summary>
    /// Compares by main class type first and falls back to class type only when those are equal,
    /// grouping characters by main class with a fixed order inside each group.
    /// </summary>
    int SortCharacterData(CharacterData charA, CharacterData charB)
    {
        int sortIndex =  StaticFunction.SortIndex((int)charA.mainClassType, (int)charB.mainClassType, false);

        if (sortIndex != 0)
            return sortIndex;

        return StaticFunction.SortIndex((int)charA.classType, (int)charB.classType, false);
    }

    /// <summary>
    /// Hides and deselects every pooled card, then fills cards from index 0 with characters whose
    /// main class matches the selected category, returning the first character placed or null when
    /// none match.
    /// </summary>
    CharacterData SetCharacterCardList()
    {
        CharacterData firstCard = null;
        // 表示されてるもの初期化
        for (int i = 0; i < _characterCardList.Count; ++i)
        {
            _characterCardList[i].SetActive(false);
            _characterCardList[i].SetSelectActive(false);
        }

        // 情報ソート
        List<CharacterData> sortCharacterList = GameManager.instance.playerData.characterDataList;
        sortCharacterList.Sort(SortCharacterData);

        // 表示するリスト生成
        int cardIndex = 0;
        for (int i = 0; i < sortCharacterList.Count; ++i)
        {
            // Selected check box index i stands for main class type i + 1, the same mapping
            // InitTraining uses in reverse.
            if (_categoryGroup.GetSelectCheckBoxIndex() + 1 != (int)sortCharacterList[i].mainClassType)
            {   continue;   }

            WindowTraining.CharacterCard newCharacterCard = GetCharacterCard(cardIndex);
            newCharacterCard.SetCardInfo(sortCharacterList[i]);
            if (newCharacterCard.cardBtn.onClick.Count != 0)
            {
                // Rebinds the click delegate's first parameter to this character, so a reused card
                // passes its current character to SetCharacterInfo instead of the one it showed
                // before.
                newCharacterCard.cardBtn.onClick[0].parameters[0].value = sortCharacterList[i];
            }
            newCharacterCard.SetActive(true);

            if (cardIndex == 0)
            {   firstCard = sortCharacterList[i];   }

            ++cardIndex;
        }

        // Repositioning the grid and resetting the scroll view are needed after cards are shown or
        // hidden, so the visible cards pack together and scrolling starts at the top.
        _charGrid.Reposition();
        _charScrollView.ResetPosition();

        return firstCard;
    }

    /// <summary>
    /// Runs when the category selection changes: rebuilds the cards, selects the first card of the
    /// new category and refreshes navigator marks for the now-visible cards.
    /// </summary>
    void UpdateCharacterCard()
    {
        CharacterData indexZeroData = SetCharacterCardList();
        SetCharacterInfo(indexZeroData);
        UpdateCharacterCardNavigatorIcon();
    }


    /// <summary>
    /// Returns the pooled card at index or creates one when index equals the pool size; since
    /// callers ask for consecutive indices from 0, the pool grows one card at a time.
    /// </summary>
    WindowTraining.CharacterCard GetCharacterCard(int index)
    {
        WindowTraining.CharacterCard newCard = null;
        if (_characterCardList.Count > index)
        {   newCard = _characterCardList[index];    }
        else
        {
            GameObject characterCard = NGUITools.AddChild(_charGrid.gameObject, _characterCardPrefab);
            newCard = new WindowTraining.CharacterCard();
            newCard.InitUIComponent(characterCard);
            if (newCard.cardBtn.onClick.Count == 0)
            {
                // Registered once per card by method name; SetCharacterCardList fills in the
                // parameter that this delegate passes to SetCharacterInfo.
                newCard.cardBtn.onClick.Add(new EventDelegate(this, "SetCharacterInfo"));
            }
            _characterCardList.Add(newCard);
        }

        return newCard;
    }

    /// <summary>
    /// Central refresh for one character: marks the matching visible card as selected, fills
    /// gauges, stars and texts, and asks the quest mode controller to show the preview character.
    /// </summary>
    void SetCharacterInfo(CharacterData charData)
    {
        _selectedCharacter = charData;

        for (int i = 0; i < _characterCardList.Count; ++i)
        {
            if (_characterCardList[i].GetActive() == false)
            {   continue;   }

            // Hidden cards are skipped, so only cards of the current category change their
            // selection tint.
            _characterCardList[i].SetSelectActive(_characterCardList[i].characterGUID == charData.GUID);
        }

        // スライダーのゲージ設定
        _gaugeSlider[0].value = charData.characterTable.classAttack     / 100f;
        _gaugeSlider[1].value = charData.characterTable.classDefence    / 100f;
        _gaugeSlider[2].value = charData.characterTable.classAssistant  / 100f;
        _gaugeSlider[3].value = charData.characterTable.classPartsbreak / 100f;
        _gaugeSlider[4].value = charData.characterTable.classStunbreak  / 100f;
        
        // 星の設定
        for (int i = 0; i < _starOnObj.Length; ++i)
        {
            // Star i lights when difficulty exceeds i, e.g. difficulty 3 with five stars lights
            // the first three.
            if (charData.characterTable.classDifficulty > i)
            {   _starOnObj[i].SetActive(true);  }
            else
            {   _starOnObj[i].SetActive(false); }
        }

        // 名前
        _charNameLabel.SetTextByLocalizedString(charData.className);
        // 説明文
        _charDescLabel.SetTextByLocalizedString(charData.characterTable.characterInfoStringId);

        // キャラクターの変更
        MissionClearQuestModeController gameMode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        // Outside MissionClearQuestModeController the cast gives null and no preview character is
        // created.
        if (gameMode != null)
        {
            gameMode.CreateTrainingCharacter(charData.guid, false);
        }
    }

    /// <summary>
    /// Starts training with the selected character, with true instead of the preview call's false,
    /// then hides the preview camera and this window and switches the HUD to the game UI with a
    /// reset training screen.
    /// </summary>
    void OnClickTrainingButton()
    {
        MissionClearQuestModeController gameMode = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
        if (gameMode != null)
        {
            gameMode.CreateTrainingCharacter(_selectedCharacter.guid, true);
        }

        _characterCamera.gameObject.SetActive(false);

        SetWindowActive(false);
        MissionClearQuestHud.instance.ShowGameUI(true, false);
        MissionClearQuestHud.instance.screenTraining.Reset();
    }

    /// <summary>
    /// Category marks are keyed by main class type, and card marks by class ID through
    /// UpdateCharacterCardNavigatorIcon.
    /// </summary>
    void UpdateNavigatorIcon()
    {
        for (int i = 0; i < _mainClassCategorydList.Count; ++i)
        {
            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.TRAINING,
                NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
                _mainClassCategorydList[i].thisObj,
                _mainClassCategorydList[i].mainClassType);
        }

        UpdateCharacterCardNavigatorIcon();
    }

    /// <summary>
    /// Only active cards are refreshed, so hidden pooled cards keep whatever mark state they had.
    /// </summary>
    void UpdateCharacterCardNavigatorIcon()
    {
        for (int i = 0; i < _characterCardList.Count; ++i)
        {
            if (_characterCardList[i].GetActive() == false)
            {   continue;   }

            CharacterCard card = _characterCardList[i];
            NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.TRAINING,
                NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
                card.thisObj,
                card.classID);
        }
    }

    /// <summary>
    /// Moves the preview camera to the matching anchor and repositions the back button, title and
    /// right panel through CalcPosScreenRatio for the current orientation.
    /// </summary>
    void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            // カメラ座標設定。
            _characterCamera.transform.position = _cameraPos[0].position;
            _characterCamera.transform.rotation = _cameraPos[0].rotation;
            // Landscape field of view widens with UI root height above 720, e.g. a height of 1080
            // gives 20 + 360 / 40 = 29 degrees, and 720 gives exactly 20.
            _characterCamera.fieldOfView = 20.0f + (RotationManager.Instance.uirootHeight - 720) / 40f;


            _backBtn.transform.localPosition      = RotationManager.Instance.CalcPosScreenRatio(-587, 330);
            _titleBoxObj.transform.localPosition  = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _rightBoxObj.transform.localPosition  = RotationManager.Instance.CalcPosScreenRatio(300, 0);
        }
        else
        {
            // カメラ座標設定。
            _characterCamera.transform.position = _cameraPos[1].position;
            _characterCamera.transform.rotation = _cameraPos[1].rotation;
            // Portrait keeps a fixed 20 degrees with no height adjustment.
            _characterCamera.fieldOfView = 20.0f;


            _backBtn.transform.localPosition      = RotationManager.Instance.CalcPosScreenRatio(-306, 608);
            _titleBoxObj.transform.localPosition  = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _rightBoxObj.transform.localPosition  = RotationManager.Instance.CalcPosScreenRatio(0, -280);
        }
    }
}
