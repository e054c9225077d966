/*
 * Shows one card for each character in the player's data and, when a card is clicked, sends the
 * player to whichever window type was passed to Init. Init creates cards only for characters that
 * have no card yet. It names each new card with a zero-padded sort index so the grid's alphabetic
 * sorting puts them in order, and routes card clicks to OnClickCharacter. It then gives every card
 * a fresh SceneUIObject registration. SetWindowActive loads the NPC illustration of the main
 * character (or the simulation-selected one) when the window is shown, and can destroy and free it
 * when hidden. Awake caches every reference that Init, SetWindowActive and OnOrientationChanged
 * use, so it must run before them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterSelect)]
public class WindowCharacterSelect : BaseUtilWindow
{
    /// <summary>
    /// Parent of the NPC illustration instance; SetWindowActive destroys its children before adding
    /// a new one.
    /// </summary>
    GameObject _characterIllustObj = null;
    GameObject _characterCardPrefab = null;
    /// <summary>
    /// Holds the Type object passed to Init, stored as object. OnClickCharacter and
    /// UpdateNavigatorIcon compare it with window types by reference.
    /// </summary>
    object _nextWindow = null;

    UIGrid _characterCardGrid = null;
    /// <summary>
    /// Tween on the Npc object; OnOrientationChanged rewrites its from and to positions.
    /// </summary>
    TweenPosition _npcTweenPos = null;

    GameObject _windowObj = null;
    GameObject _titleObj = null;
    UITexture _backGroundTexture = null;
    UISprite _windowBG = null;

    /// <summary>
    /// Component added to each card. Its GUID is what Init uses to detect existing cards and what
    /// OnClickCharacter reads. The creation-data overload of SetCardInfo leaves _characterGUID
    /// unset.
    /// </summary>
    class WindowCharacterData : MonoBehaviour
    {
        CharacterKeyType _characterGUID;
        public CharacterKeyType characterGUID { get { return _characterGUID; } }

        UISprite classIcon = null;
        UISprite illust = null;
        UILabel classNameLabel = null;
        UILabel levelLabel = null;
        GameObject blindObject = null;
        GameObject leaderIconObject = null;

        /// <summary>
        /// One builder reused for every string; each use clears it with Remove(0, Length) first.
        /// </summary>
        StringBuilder _cachedString = new StringBuilder();

        /// <summary>
        /// Finds the card's widgets by fixed child paths. Transform.Find returns null for a missing
        /// path, so GetComponent or .gameObject then throws.
        /// </summary>
        void InitUIComponent(GameObject inObject)
        {
            classIcon = inObject.transform.Find("ClassIcon").GetComponent<UISprite>();
            illust = inObject.transform.Find("IllustBox/Illust").GetComponent<UISprite>();
            classNameLabel = inObject.transform.Find("InfoBox/ClassName").GetComponent<UILabel>();
            levelLabel = inObject.transform.Find("InfoBox/Level").GetComponent<UILabel>();
            blindObject = inObject.transform.Find("Blind").gameObject;
            leaderIconObject = inObject.transform.Find("LeaderIcon").gameObject;
        }

        /// <summary>
        /// Turns the leader icon on only when this card's GUID equals the player's main character
        /// GUID. Init calls this on every card, so a changed main character shows after the next
        /// Init.
        /// </summary>
        public void UpdateLeaderIcon()
        {
            leaderIconObject.SetActive(GameManager.instance.playerData.mainCharacterGUID == characterGUID);
        }

        /// <summary>
        /// Fills a card from owned character data: stores the GUID, caches the widgets, then sets
        /// the atlas, sprites, localized class name, level text and leader icon.
        /// </summary>
        public void SetCardInfo(GameObject inObject, CharacterData inCharacterData)
        {
            _characterGUID = inCharacterData.guid;

            InitUIComponent(inObject);

            // Illust Button Atlas
            int illustAtlasIndex = (int)inCharacterData.classType / 100 - 1;
            _cachedString.Remove(0, _cachedString.Length);
            // The atlas number is (class value / 100 - 1) / 4 in integer math. For example, 500
            // gives 5 - 1 = 4, then 4 / 4 = 1, so the asset is "IllustButton1Atlas". Class values
            // 100 to 499 give atlas 0.
            _cachedString.AppendFormat("IllustButton{0}Atlas", illustAtlasIndex / 4);
            string atlasAssetPath = string.Format("UI/UIAtlas/{0}", _cachedString.ToString());
            GameObject ga = jRes.LoadData_UI<GameObject>(atlasAssetPath);
            // If the atlas prefab doesn't load, the illust keeps its prefab atlas, but the sprite
            // name below is still changed.
            if (ga != null)
            {
                illust.atlas = ga.GetComponent<UIAtlas>();
            }

            // Icon Image
            _cachedString.Remove(0, _cachedString.Length);
            // The icon sprite is "symbol_" plus the lowercased enum name of the class.
            _cachedString.AppendFormat("symbol_{0}", inCharacterData.classType.ToString().ToLower());
            classIcon.spriteName = _cachedString.ToString();

            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat("illustbutton_{0}", inCharacterData.classType.ToString().ToLower());
            illust.spriteName = _cachedString.ToString();

            // The lowercased promotion-level class name is used as the localization key.
            classNameLabel.SetTextByLocalizedString(inCharacterData.classNameByPromotionLevel.ToLower());

            _cachedString.Remove(0, _cachedString.Length);
            // The "GameUI_Common_Lv" entry in String2Table is used as a format string, with the
            // level as argument {0}.
            _cachedString.AppendFormat(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Lv"), inCharacterData.level);
            levelLabel.text = _cachedString.ToString();

            leaderIconObject.SetActive(GameManager.instance.playerData.mainCharacterGUID == inCharacterData.guid);
        }

        /// <summary>
        /// Card for class creation data instead of an owned character. It uses the "icon_equip_"
        /// icon prefix, always shows level 1, never sets the GUID and turns the Blind overlay on.
        /// </summary>
        public void SetCardInfo(GameObject inObject, CharacterClassType classType, CharacterCreateData createData)
        {
            InitUIComponent(inObject);

            // Illust Button Atlas
            int illustAtlasIndex = (int)classType / 100 - 1;
            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat("IllustButton{0}Atlas", illustAtlasIndex / 4);
            string atlasAssetPath = string.Format("UI/UIAtlas/{0}", _cachedString.ToString());
            GameObject ga = jRes.LoadData_UI<GameObject>(atlasAssetPath);
            if (ga != null)
            {
                illust.atlas = ga.GetComponent<UIAtlas>();
            }

            // Icon Image
            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat("icon_equip_{0}", classType.ToString().ToLower());
            classIcon.spriteName = _cachedString.ToString();

            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat("illustbutton_{0}", classType.ToString().ToLower());
            illust.spriteName = _cachedString.ToString();

            classNameLabel.SetTextByLocalizedString(createData.className.ToLower());

            _cachedString.Remove(0, _cachedString.Length);
            _cachedString.AppendFormat(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Lv"), 1);
            levelLabel.text = _cachedString.ToString();

            blindObject.SetActive(true);
        }
    }

    /// <summary>
    /// One entry for each card Init creates; used for leader icons and navigator marks. Entries are
    /// only ever added.
    /// </summary>
    List<WindowCharacterData> _characterList = new List<WindowCharacterData>();

    /// <summary>
    /// Lets WindowCharacterSkill re-run Init with the same destination when returning here.
    /// </summary>
    public object nextWindow
    {
        get
        {
            return _nextWindow;
        }
    }

    /// <summary>
    /// Same tutorial name string that Init uses for its Lua constant lookup.
    /// </summary>
    public override string GetTutorialWindowName()
    {
        return "WINDOW_CHARACTER_SELECT";
    }

    void Awake()
    {
        _characterIllustObj = transform.Find("Npc/CharacterIllust").gameObject;
        // Card prefab is loaded once here and instantiated for each new card in Init.
        _characterCardPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/CharacterCard");
        _characterCardGrid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();

        if (_npcTweenPos == null)
        {
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        }

        if (_windowObj == null)
        {
            _windowObj = transform.Find("Window").gameObject;
        }

        if (_titleObj == null)
        {
            _titleObj = transform.Find("TopTitleBox").gameObject;
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        if (_windowBG == null)
        {
            _windowBG = transform.Find("Window/BackGround").GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// Layout is applied immediately on enable, so the window is correct in whichever orientation
    /// it opens. OnDisable removes the handler again.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public override void Init(object init)
    {
        // Alphabetic sorting orders cards by GameObject name, which Init sets to a padded sort
        // index.
        _characterCardGrid.sorting = UIGrid.Sorting.Alphabetic;

        // Cards are only added and never removed here. With 3 characters and 3 cards this block is
        // skipped entirely.
        if (GameManager.instance.playerData.characterDataList.Count > _characterCardGrid.transform.childCount)
        {
            bool alreadyExist = false;
            Transform obj = null;
            WindowCharacterData infoComponent = null;
            CharacterData characterData = null;
            for (int characterIndex = 0; characterIndex < GameManager.instance.playerData.characterDataList.Count; ++characterIndex)
            {
                alreadyExist = false;
                characterData = GameManager.instance.playerData.characterDataList[characterIndex];

                // Linear search for an existing card with the same GUID: characters times cards
                // comparisons.
                for (int cardIndex = 0; cardIndex < _characterCardGrid.transform.childCount; ++cardIndex)
                {
                    obj = _characterCardGrid.transform.GetChild(cardIndex);
                    infoComponent = obj.gameObject.GetComponent<WindowCharacterData>();
                    if (infoComponent.characterGUID == characterData.guid)
                    {
                        alreadyExist = true;
                        break;
                    }
                }

                if (alreadyExist == false)
                {
                    GameObject cardObject = NGUITools.AddChild(_characterCardGrid.gameObject, _characterCardPrefab);
                    infoComponent = cardObject.AddComponent<WindowCharacterData>();
                    infoComponent.SetCardInfo(cardObject, characterData);

                    // Falls back to the character's list position when the class has no creation
                    // data.
                    int sortIndex = characterIndex;
                    CharacterCreateData createData = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(characterData.classType);
                    if (createData != null)
                        sortIndex = createData.sortIndex;
                    // "{0:000}" pads to three digits, so 7 becomes "007" and 12 becomes "012".
                    // Alphabetic order then matches numeric order up to 999.
                    cardObject.name = string.Format("{0:000}", sortIndex);

                    // UIButtonMessage calls OnClickCharacter on this window by name, so renaming
                    // that method silently breaks card clicks.
                    UIButtonMessage buttonMessage = cardObject.AddComponent<UIButtonMessage>();
                    buttonMessage.enabled = true;
                    buttonMessage.target = gameObject;
                    buttonMessage.functionName = "OnClickCharacter";

                    _characterList.Add(infoComponent);
                }
            }

            // Lays out the grid again after new cards are added.
            _characterCardGrid.ResetPosition(_characterCardGrid.GetChildList());
        }

        // Runs on every Init, even when no card was added, so leader icons follow the current main
        // character.
        for (int index = 0; index < _characterList.Count; ++index)
        {
            _characterList[index].UpdateLeaderIcon();
        }

        // Must be set before UpdateNavigatorIcon, which reads it.
        _nextWindow = init;

        UpdateNavigatorIcon();

        // Gives each card an id in grid child order: index 0 becomes "CHARACTER_ITEM_01". Existing
        // registrations are removed first so the ids follow the current order.
        List<Transform> itemList = _characterCardGrid.GetChildList();
        for (int index = 0; index < itemList.Count; ++index)
        {
            SceneUIObject sceneUIObject = itemList[index].GetComponent<SceneUIObject>();
            if (sceneUIObject != null)
            {
                // 정렬 다시
                sceneUIObject.UnregisterUIObject();
            }
            else
            {
                sceneUIObject = itemList[index].gameObject.AddComponent<SceneUIObject>();
            }

            sceneUIObject.Initialize(string.Format("CHARACTER_ITEM_{0:00}", index + 1));
            sceneUIObject.RegisterUIObject(false);
        }

        // Fetches the tutorial window id from a Lua constant and raises the window-enter event for
        // it.
        int tutorialWindowId = LuaScriptManager.Instance.GetLuaConstValue("WINDOW_CHARACTER_SELECT", false);
        EventManager.Instance.LateTriggerWindowEnter(tutorialWindowId);
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Hides the window after the base back handling.
    /// </summary>
    public override void OnBack()
    {
        base.OnBack();

        SetWindowActive(false);
    }

    public override void SetWindowActive(bool _active)
    {
        if (_active)
        {
            CharacterData characterData = null;
            // Simulation mode shows the selected nest character instead of the main character.
            if (GameTestProperty.bSimulationMode)
            {
                characterData = GameManager.instance.playerData.GetSelectedNestCharacterData();
            }
            else
            {
                characterData = GameManager.instance.playerData.GetMainCharacterData();
            }

            // Old illustration is destroyed first, so only one NPC is shown. The asset path is
            // "Npc_" plus the class name.
            NGUITools.DestroyChildren(_characterIllustObj.transform);
            string assetPath = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", characterData.className);
            NGUITools.AddChild(_characterIllustObj, jRes.LoadData_UI<GameObject>(assetPath));
        }
        else if (PlatformManager.Instance.GetLowMemoryLevel() > 0
            && GameManager.instance.useBundleUi == true)
        {
            // Runs on hide only when the low-memory level is above zero and bundled UI is used. It
            // destroys the illustration and frees the asset by the same path; otherwise the
            // illustration stays loaded while hidden.
            CharacterData characterData = null;
            if (GameTestProperty.bSimulationMode)
            {
                characterData = GameManager.instance.playerData.GetSelectedNestCharacterData();
            }
            else
            {
                characterData = GameManager.instance.playerData.GetMainCharacterData();
            }

            NGUITools.DestroyChildren(_characterIllustObj.transform);
            string assetPath = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", characterData.className);

            jRes.FreeData(assetPath, "UI");
        }

        // Base activation runs after the illustration handling in every case.
        base.SetWindowActive(_active);
    }

    public void OnClickCharacter(GameObject inObj)
    {
        WindowCharacterData cardInfo = inObj.GetComponent<WindowCharacterData>();
        // Cards whose GUID is not valid are ignored.
        if (cardInfo.characterGUID.IsValid() == false)
        {
            return;
        }

        CharacterKeyType prevCharacterGUID = GameManager.instance.playerData.selectedCharacterGuid;
        // Selected GUID is set before dispatch, so the window opened next reads the clicked
        // character.
        GameManager.instance.playerData.selectedCharacterGuid = cardInfo.characterGUID;

        if (GameTestProperty.bSimulationMode)
        {
            // In simulation, the previous GUID comes from the simulation info. It is used to find
            // the user slot sent with the change request. No window is opened; this one just
            // hides.
            prevCharacterGUID = SimulationManager.instance.myInfo.guid;
            SimulationManager.instance.SendChangeCharacter(GameManager.instance.playerData.selectedCharacterGuid, NestWaittingRoomHud.instance.GetUserSlot(prevCharacterGUID).index);
            SetWindowActive(false);
            return;
        }

        // Type objects are compared by reference. If none matches, the click only changes the
        // selected GUID and the window stays open.
        if (_nextWindow == typeof(WindowCharacterEquip_New))
        {
            WindowCharacterEquip_New newWin = WindowManager.instance.PushWindow<WindowCharacterEquip_New>();
            newWin.preActiveWindow = typeof(WindowCharacterSelect);
            SetWindowActive(false);
        }
        else if (_nextWindow == typeof(WindowCharacterSkill_New))
        {
            WindowCharacterSkill_New newWin = WindowManager.instance.PushWindow<WindowCharacterSkill_New>();
            newWin.Init(null);
            newWin.preActiveWindow = typeof(WindowCharacterSelect);
            SetWindowActive(false);
        }
        else if (_nextWindow == typeof(WindowCharacterSelect))
        {
            // The window stays open until the server reply reaches OnRecvMainCharacterSelect.
            MetaNetworkManager.SendMainCharacterSelect(OnRecvMainCharacterSelect, cardInfo.characterGUID);
        }
        else if (_nextWindow == typeof(WindowPowderRoom))
        {
            // Powder room and dress room are entered with MW_NONE as the previous id and shown,
            // then this window hides.
            WindowPowderRoom screenChanger = WindowManager.instance.GetWindow<WindowPowderRoom>();
            screenChanger.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
            screenChanger.SetWindowActive(true);
            SetWindowActive(false);
        }
        else if (_nextWindow == typeof(WindowDressRoom))
        {
            WindowDressRoom screenChanger = WindowManager.instance.GetWindow<WindowDressRoom>();
            screenChanger.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
            screenChanger.SetWindowActive(true);
            SetWindowActive(false);
        }
    }

    /// <summary>
    /// Reply handler for the main-character request: updates the main character when the player
    /// owns the returned class, then always hides and pops.
    /// </summary>
    public void OnRecvMainCharacterSelect(object req, ApiClient client)
    {
        // Loading indicator is cleared first, before any parsing.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktMainCharacterSelect pkt = (PktMainCharacterSelect)req;
        // Enum.Parse throws if the response string is not a CharacterClassType name.
        CharacterClassType mainCharacterType = (CharacterClassType)System.Enum.Parse(typeof(CharacterClassType), pkt.response.MainCharacterType);

        CharacterData mainCharacterData;
        mainCharacterData = GameManager.instance.playerData.GetCharacterDataByClassType(mainCharacterType);

        if (mainCharacterData != null)
        {
            // Requires the current game mode controller to be a VillageModeController; any other
            // type makes this cast throw.
            VillageModeController controller = (VillageModeController)GameManager.instance.currentGameModeController;
            controller.ChangeMainCharacter(mainCharacterData.guid);
            GameManager.instance.playerData.mainCharacterGUID = mainCharacterData.guid;
            VillageHud.instance.UpdateAccountInfo();
        }

        // Runs even when no character of that class was found.
        SetWindowActive(false);
        WindowManager.instance.PopWindow();
    }

    /// <summary>
    /// Shows navigator marks on the cards only when the destination is the skill or equip window.
    /// For any other destination it hides the mark on every card and returns.
    /// </summary>
    void UpdateNavigatorIcon()
    {
        if (_nextWindow != typeof(WindowCharacterSkill_New) &&
            _nextWindow != typeof(WindowCharacterEquip_New))
        {
            for (int index = 0; index < _characterList.Count; ++index)
            {
                NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _characterList[index].gameObject, false, null);
            }

            return;
        }

        // SKILL is the default and covers the skill case; only equip overrides it.
        NavigatorManager.NAVIGATOR_TYPE type = NavigatorManager.NAVIGATOR_TYPE.SKILL;

        if (_nextWindow == typeof(WindowCharacterSkill_New))
        {
            type = NavigatorManager.NAVIGATOR_TYPE.SKILL;
        }
        else if (_nextWindow == typeof(WindowCharacterEquip_New))
        {
            type = NavigatorManager.NAVIGATOR_TYPE.CHARACTER_EQUIP;
        }

        for (int index = 0; index < _characterList.Count; ++index)
        {
            NavigatorManager.Instance.UpdateNavigatorObj(
                type,
                NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
                _characterList[index].gameObject,
                _characterList[index].characterGUID);
        }
    }

    /// <summary>
    /// Landscape sizes the background to the UI root. Portrait uses a fixed 1280x720 background and
    /// stretches the portrait background to the root width. Every position goes through
    /// CalcPosScreenRatio.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405.0f, 327.0f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 0.0f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184.0f, 0.0f);

            _npcTweenPos.transform.localScale = new Vector3(1.0f, 1.0f, 1);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000.0f, 0.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400.0f, 0.0f);

            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _windowBG.height = 600;
        }
        else
        {
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;

            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112.0f, 605.0f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 278.0f);

            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -195.0f);

            // Portrait shrinks the NPC to 0.8 scale.
            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580.0f, 341.0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182.0f, 341.0f);

            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _windowBG.height = 594;
        }

        // Turning these objects off and on reruns the OnDisable and OnEnable handlers of their
        // components, so they pick up the new values.
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);

        _windowObj.gameObject.SetActive(false);
        _windowObj.gameObject.SetActive(true);
    }
}
