/*
 * Runs a dress-room preview for the selected character. On entry it moves that character's actor
 * to a fixed spot in the customize scene and lists the dress sets for its class, split into an
 * equipment tab and an avatar tab. Clicking a row applies every part of that set to the actor's
 * body. The row's detail button switches to an info grid, where each part can be toggled on its
 * own; SelectedObj entries tie each part to its check icon so Reset can re-sync them. On exit, the
 * actor's saved position, rotation, nav agent and active state are restored. Orientation changes
 * re-lay out the UI, the drag area and the camera targets.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowDressRoom)]
public class WindowDressRoom : BaseMainWindow
{
    /// <summary>
    /// Index 0 is used in landscape and index 1 in portrait; SetTargetTrans picks the index from
    /// RotationManager.isLandscape.
    /// </summary>
    private Transform[] _cameraTransform;
    private Transform[] _cameraZoomTransform;
    /// <summary>
    /// Base field of view per orientation (30 landscape, 40 portrait); SetTargetTrans adds a
    /// UI-height offset in landscape only.
    /// </summary>
    private float[] _fovValue;

    private Transform _characterPosTransform;
    private CharacterData _characterData;
    /// <summary>
    /// Set on entry and cleared on exit; HideSelectedCharacter restores the actor only while this
    /// is true, so OnExitWindow must hide before it ends the scene.
    /// </summary>
    private bool _isStartingCustomizeScene;
    private CharacterClassType selectedClass;

    private UnityEngine.GameObject previewRectObject;

    /// <summary>
    /// Camera pose and FOV targets that SetTargetTrans recomputes whenever zoom or orientation
    /// changes.
    /// </summary>
    private Vector3 _targetPosition;
    private Quaternion _targetRotation;
    private float _targetFOV;
    private bool _zoomIn;

    private UnityEngine.GameObject _titleBoxObj;
    private UnityEngine.GameObject _backBtnObj;
    private UnityEngine.GameObject _rightBoxObj;

    private Transform _scrollEquipTransform;
    private Transform _scrollInfoTransform;
    private UIScrollView infoScrollView;
    private UIGrid infoGrid;
    private GameObject infoGridItemObject;

    private UI_CheckBoxGroup categoryGroup;

    private GameObject dressRoomListItemPrefab;
    private GameObject listViewGameObject;
    private GridListView listView;
    private UIScrollBar scrollbar;

    private UIButton screenShotBtn;

    private GameObject characterNameObj;
    private UILabel characterNameLabel;

    private ActorController _actorController;
    /// <summary>
    /// True while the actor sits at the preview spot; it stops ShowCharacter from overwriting the
    /// saved _prev* state with preview values.
    /// </summary>
    private bool _showPreview;
    private Transform _prevTransform;
    private bool _prevActive;
    private Vector3 _prevPosition;
    private Quaternion _prevRotation;
    private UnityEngine.NavMeshAgent _prevNavMeshAgent;
    private Vector3 _prevLookAt;
    private PlayerActor playerActor;
    private int _selectedMainClassButton = 0;

    /// <summary>
    /// Built lazily by the first BeginPrepareScreenShot; EndPrepareScreenShot walks this list, so
    /// it depends on Begin having run first.
    /// </summary>
    private List<GameObject> _hideObjPrepareScreenShot;
    private Vector3 _oldPreviewRectPos;
    /// <summary>
    /// Collider size captured before the screenshot layout enlarges it, so EndPrepareScreenShot can
    /// put it back.
    /// </summary>
    private Vector3 _oldPreviewRectSize;
    private bool _beganPrepareScreenShot = false;

    // check object parts info
    public class DressRoomListItemData : ListItemData
    {
        /// <summary>
        /// Source dress set shown by one list row; its listItemId holds the part ids, and equipItem
        /// says whether they are equipment or avatar ids.
        /// </summary>
        public DressRoomData info;

        /// <summary>
        /// The index set here is the set's position in the source table; SetListView later
        /// renumbers it to the row's position in the filtered list.
        /// </summary>
        public DressRoomListItemData(int _index, DressRoomData _info)
        {
            index = _index;
            info = _info;
        }
    }
    // dressroom item list
    public class DressRoomListItem : ListItem
    {
        private UILabel ItemNameLabel;
        private UIButton detailBtn;

        private UIGrid grid;
        private GameObject partsIconObj;
        private PlayerActor playerActor;

        public DressRoomListItem()
        {
        }

        /// <summary>
        /// The first grid child is the part-icon template. It is moved out of the grid and hidden,
        /// so grid.DeleteAllChild in OnItemUpdate removes only the clones and the template stays
        /// available for NGUITools.AddChild.
        /// </summary>
        void Awake()
        {
            if (ItemNameLabel == null) ItemNameLabel = transform.Find("NameBox/ItemName").GetComponent<UILabel>();

            grid = transform.Find("Grid").GetComponent<UIGrid>();
            partsIconObj = grid.transform.GetChild(0).gameObject;
            partsIconObj.transform.parent = grid.transform.transform.parent;
            partsIconObj.SetActive(false);

            if (detailBtn == null) detailBtn = transform.Find("BtnItemInfo").GetComponent<UIButton>();
            // The actor is resolved once per row instance; if it is null, no part gets a view
            // check in OnItemUpdate.
            if (playerActor == null)
                playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY,GameManager.instance.playerData.GetSelectedCharacterData().guid);
        }

        /// <summary>
        /// Rebuilds the row from scratch each time it is bound: it clears the old icons, then adds
        /// one icon per part id in the set.
        /// </summary>
        public override void OnItemUpdate(ListItemData _data)
        {
            base.OnItemUpdate(_data);
            DressRoomData info = ((DressRoomListItemData)this.data).info;

            ItemNameLabel.SetTextByLocalizedString(info.dressNameStringId);

            grid.DeleteAllChild();

            bool isGained = false;
            var partSpriteName = "";
            ItemTableList itemList = TableManager.instance.GetTable<ItemTableList>();

            for (int i = 0; i < info.listItemId.Count; i++)
            {
                var obj = NGUITools.AddChild(grid.gameObject, partsIconObj);

                // Equipment and avatar ids live in separate tables and ownership lists, so both
                // the gained check and the slot-icon lookup branch on equipItem.
                if (info.equipItem)
                {
                    isGained = GameManager.instance.playerData.IsGainedEquipItem(info.listItemId[i]);
                    var temp = itemList.GetEquipBase(info.listItemId[i]);
                    partSpriteName = UIHelper.instance.GetPartsSpriteIconName(temp.equipSlotType);
                }
                else
                {
                    isGained = GameManager.instance.playerData.IsGainedAvatarItem(info.listItemId[i]);
                    var temp = itemList.GetAvatar(info.listItemId[i]);
                    partSpriteName = UIHelper.instance.GetPartsSpriteIconName(temp.equipSlotType);
                }

                GameObject iconUpObj = obj.transform.Find("On").gameObject;
                GameObject iconDownObj = obj.transform.Find("Off").gameObject;
                GameObject checkObj = obj.transform.Find("ViewIcon").gameObject;

                UISprite symbolSprite = null;
                // The symbol sprite is set on whichever variant (On for owned, Off for not owned)
                // is about to be made visible; only one variant is active afterwards.
                if (isGained)
                {
                    symbolSprite = iconUpObj.transform.Find("Symbol").GetComponent<UISprite>();
                }
                else
                {
                    symbolSprite = iconDownObj.transform.Find("Symbol").GetComponent<UISprite>();
                }
                symbolSprite.spriteName = partSpriteName;
                iconUpObj.SetActive(isGained);
                iconDownObj.SetActive(!isGained);

                // The view icon reflects whether the actor body currently shows this part, so it
                // updates after a click once the row is redrawn.
                bool checkActive = false;
                if (playerActor != null)
                {
                    checkActive = playerActor.characterData.GetActorBody().IsShowItem(info.listItemId[i], info.equipItem);
                }
                checkObj.SetActive(checkActive);
                obj.SetActive(true);
            }

            // Needed after adding children so the grid lays the new icons out in order.
            grid.Reposition();

        }

        /// <summary>
        /// Clears before adding so a recycled row fires only the delegate for the data it now
        /// holds, not stale ones from earlier bindings.
        /// </summary>
        public void SetButtonEvent(EventDelegate eventDelegate)
        {
            detailBtn.onClick.Clear();
            detailBtn.onClick.Add(eventDelegate);
        }
    }

    StringBuilder cachedString = new StringBuilder();
    /// <summary>
    /// Links info-grid rows to their check icons. It is cleared when the info grid is rebuilt,
    /// added to by ShowPreViewItem, and pruned by OnClickReset.
    /// </summary>
    List<SelectedObj> checkObjectList = new List<SelectedObj>();
    /// <summary>
    /// Passed as the EventDelegate parameter of a preview button, so the toggle knows the part id,
    /// its table kind and which check icon to flip.
    /// </summary>
    public class SelectedObj
    {
        public bool IsEquipItem = false;
        public int ItemID = 0;
        public GameObject CheckObj = null;
    }

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_DRESS_ROOM;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_NONE;
    }

    /// <summary>
    /// Each lookup uses a fixed hierarchy path. The Customize/... objects are found by global name,
    /// so the customize scene objects must exist when the window wakes, or .transform throws a
    /// NullReferenceException.
    /// </summary>
    void Awake()
    {
        if (_fovValue == null)
        {
            // Entry 0 is the landscape FOV and entry 1 the portrait FOV, matching the camera
            // arrays below.
            _fovValue = new float[2];
            _fovValue[0] = 30f;
            _fovValue[1] = 40f;
        }

        if (_characterPosTransform == null)
        {
            _characterPosTransform = GameObject.Find("Customize/CharacterPos").transform;
        }

        if (_cameraTransform == null)
        {
            _cameraTransform = new Transform[2];
            _cameraTransform[0] = GameObject.Find("Customize/CameraPos").transform;
            _cameraTransform[1] = GameObject.Find("Customize/CameraPos_POT").transform;
        }

        if (_cameraZoomTransform == null)
        {
            _cameraZoomTransform = new Transform[2];
            _cameraZoomTransform[0] = GameObject.Find("Customize/CameraZoomPos").transform;
            _cameraZoomTransform[1] = GameObject.Find("Customize/CameraZoomPos_POT").transform;
        }

        if (_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("TopTitleBox").gameObject;
        }

        if (_backBtnObj == null)
        {
            _backBtnObj = transform.Find("ButtonBack").gameObject;
        }

        if (_rightBoxObj == null)
        {
            _rightBoxObj = transform.Find("RightBox").gameObject;
        }

        if (previewRectObject == null)
        {
            previewRectObject = transform.Find("PreviewRect").gameObject;
        }

        _scrollEquipTransform = transform.Find("RightBox/EquipScrollBox");
        _scrollInfoTransform = transform.Find("RightBox/InfoScrollBox");
        
        infoScrollView = _scrollInfoTransform.Find("Scroll View").GetComponent<UIScrollView>();
        infoGrid = infoScrollView.GetComponentInChildren<UIGrid>();
        // The info-grid row template is detached and hidden the same way as the part-icon
        // template, so DeleteAllChild in UpdateInfoScrollView leaves it intact.
        infoGridItemObject = infoGrid.GetChild(0).gameObject;
        infoGridItemObject.transform.parent = infoScrollView.transform;
        infoGridItemObject.SetActive(false);

        screenShotBtn = transform.Find("LeftBox/BtnScreenShot").GetComponent<UIButton>();
        // EventDelegate.Set replaces the click list instead of appending, so repeated Awake-style
        // setup cannot stack handlers.
        EventDelegate.Set(screenShotBtn.onClick, new EventDelegate(OnClickScreenShot));

        if (characterNameObj == null)
        {
            characterNameObj = transform.Find("LeftBox/NameBox").gameObject;
        }
        if (characterNameLabel == null)
        {
            characterNameLabel = transform.Find("LeftBox/NameBox/Label").GetComponent<UILabel>();
        }

        _isStartingCustomizeScene = false;

        categoryGroup = transform.Find("RightBox/Category").GetComponent<UI_CheckBoxGroup>();
        categoryGroup.SetCheckBoxState(0,false);
        // Any tab change calls ChangeCategory, which rebuilds the list for the newly selected tab.
        categoryGroup.UpdateState = ChangeCategory;

        listViewGameObject = transform.Find("RightBox/EquipScrollBox/Scroll View").gameObject;
        scrollbar = transform.Find("RightBox/EquipScrollBox/ScrollBar").GetComponent<UIScrollBar>();

        if (dressRoomListItemPrefab == null)
        {
            // Loaded once and reused for every list rebuild in SetListView.
            dressRoomListItemPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ScrollViewItem/DressRoomListItem");
        }
    }

    void Start()
    {
        // register UI drag event
        UIEventListener.Get(previewRectObject).onDrag += OnDragPreview;
    }

    void OnEnable()
    {
        // Applies the layout right away, because the orientation may have changed while the window
        // was disabled and unsubscribed.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// Intentionally empty; actor restore and scene teardown happen in OnExitWindow instead.
    /// </summary>
    public override void Close() 
    {
    }

    /// <summary>
    /// Re-reads the selected character each time, so a character picked in WindowCharacterSelect is
    /// reflected in the label and in the class-filtered list.
    /// </summary>
    void InitWindow()
    {
        _characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        selectedClass = _characterData.classType;

        characterNameLabel.SetTextByLocalizedString(_characterData.classNameByPromotionLevel.ToLower());

        ChangeCategory();
    }

    /// <summary>
    /// InitWindow must run first because ShowCharacter reads _characterData.guid;
    /// StartDressRoomScene arms the flag that later lets HideSelectedCharacter restore the actor.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindow();

        StartDressRoomScene();

        ShowCharacter();
    }

    /// <summary>
    /// Resume only refreshes the label and the list; it does not move the actor or re-arm the scene
    /// flag.
    /// </summary>
    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindow();
    }

    /// <summary>
    /// Restores the actor before clearing the scene flag, since HideSelectedCharacter does nothing
    /// once the flag is false.
    /// </summary>
    public override void OnExitWindow()
    {
        HideSelectedCharacter();

        EndDressRoomScene();

        StaticFunction.SetMainMenuButtonGroup(true);
    }

    /// <summary>
    /// Back has three cases, checked in order: close an open character selector, return from the
    /// info grid to the list, or leave the window.
    /// </summary>
    public override void OnClickBackButton()
    {
        WindowCharacterSelect characterSelectWindow = WindowManager.instance.PeekWindow<WindowCharacterSelect>();
        if (characterSelectWindow != null && characterSelectWindow.IsWindowActive())
        {
            characterSelectWindow.SetWindowActive(false);

            BaseWindow peekDressRoom = null;
            // The dress room is re-entered only when the selector was opened from here, as
            // OnClickChangeCharacter does with typeof(WindowDressRoom).
            if (characterSelectWindow.nextWindow == typeof(WindowDressRoom))
            {
                peekDressRoom = WindowManager.instance.PeekWindow<WindowDressRoom>();
            }
            if (peekDressRoom != null)
            {
                // Re-entering with MW_NONE runs the full OnEnterWindow path, so the actor is
                // placed again for the possibly new character.
                peekDressRoom.OnEnterWindow(E_MAIN_WINDOW_ID.MW_NONE);
                peekDressRoom.SetWindowActive(true);
            }

            return;
        }
        // While the info grid is open, Back returns to the list and redraws it so check icons
        // reflect any parts toggled in the info view.
        if (_scrollInfoTransform.gameObject.activeSelf)
        {
            _scrollInfoTransform.gameObject.SetActive(false);
            _scrollEquipTransform.gameObject.SetActive(true);
            if (listView != null)
            {
                listView.Redraw();
            }
        }
        else
        {
            // 팝업스택에서 pop
            if (TryToPopWindow() == false)
            {
                // If nothing could be popped, the window tears itself down and goes home.
                OnExitWindow();
                SetWindowActive(false);
                WindowManager.instance.GotoHome();
            }
            if (SalonHud.instance != null)
            {
                SalonHud.instance.ChangeCenterMenu();
            }
        }
    }

    public void StartDressRoomScene()
    {
        _isStartingCustomizeScene = true;
    }

    /// <summary>
    /// Drag spins the previewed actor around its Y axis by the negated horizontal delta; for
    /// example, delta.x = 5 rotates it by -5 degrees.
    /// </summary>
    void OnDragPreview(GameObject go, Vector2 delta)
    {
        if (_actorController != null)
        {
            _actorController.transform.Rotate(0, -delta.x, 0);
        }
    }

    public void EndDressRoomScene()
    {
        _isStartingCustomizeScene = false;
    }

    /// <summary>
    /// Saves the actor's transform, active state and nav agent, then places it at CharacterPos in
    /// idle; the early return keeps a second call from saving preview values as the "previous"
    /// ones.
    /// </summary>
    void ShowCharacter()
    {
        if (_showPreview)
        {
            return;
        }

        playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, _characterData.guid);

        if (playerActor != null)
        {
            _showPreview = true;

            _prevTransform = playerActor.transform;
            _prevActive = playerActor.actorController.gameObject.activeSelf;
            _prevPosition = playerActor.transform.position;
            _prevRotation = playerActor.transform.rotation;

            _prevNavMeshAgent = playerActor.actorController.navMeshAgent;
            // The agent is disabled before the transform is moved, so it does not drive the
            // actor's position while the actor stands at the preview spot.
            _prevNavMeshAgent.enabled = false;

            // _prevLookAt keeps its earlier value when there is no controller actor;
            // HideSelectedCharacter passes it to the camera.
            PlayerActor playerControllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (playerControllerActor != null)
            {
                _prevLookAt = playerControllerActor.transform.position;
            }

            playerActor.actorController.gameObject.SetActive(true);
            playerActor.transform.position = _characterPosTransform.position;
            playerActor.transform.rotation = _characterPosTransform.rotation;
            playerActor.actorController.SetAnimation(ActionKind.IDLE, 0);

            _actorController = playerActor.actorController;
        }
    }

    /// <summary>
    /// Reverses ShowCharacter: it restores the position, rotation and nav agent, switches the
    /// camera preview off, and restores the active state last.
    /// </summary>
    void HideSelectedCharacter()
    {
        if (_isStartingCustomizeScene == false)
        {
            // don't change back old model
            return;
        }

        // Nothing was saved, or the actor is gone, so there is nothing to restore.
        if (_showPreview == false || _prevTransform == null || playerActor == null)
        {
            return;
        }

        playerActor.actorController.SetAnimation(ActionKind.IDLE, 0);
        _prevTransform.position = _prevPosition;
        _prevTransform.rotation = _prevRotation;
        _prevNavMeshAgent.enabled = true;

        if (CameraController.camera3d != null)
        {
            CameraController.camera3d.SetCharacterPreviewOff(_prevLookAt);
        }

        _prevTransform.gameObject.SetActive(_prevActive);

        // Clearing these lets a later ShowCharacter capture fresh state.
        _showPreview = false;
        _prevTransform = null;
        _prevNavMeshAgent = null;
    }

    /// <summary>
    /// Restores the actor before hiding this window; the selector is told its next window is the
    /// dress room, which OnClickBackButton checks.
    /// </summary>
    public void OnClickChangeCharacter()
    {
        OnExitWindow();
        WindowCharacterSelect window = WindowManager.instance.GetWindow<WindowCharacterSelect>();
        window.Init(typeof(WindowDressRoom));
        window.SetWindowActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Checkbox index 0 is the equipment tab and index 1 the avatar tab; any other index leaves the
    /// current list unchanged.
    /// </summary>
    public void ChangeCategory()
    {
        switch (categoryGroup.GetSelectCheckBoxIndex())
        {
            case 0: RefreshEquipTab(); break;
            case 1: RefreshAvatarTab(); break;
        }
    }

    //장비탭 클릭
    private void RefreshEquipTab()
    {
        _scrollEquipTransform.gameObject.SetActive(true);
        _scrollInfoTransform.gameObject.SetActive(false);

        RefreshEquipList();
    }

    //외견탭 클릭
    private void RefreshAvatarTab()
    {
        // Both tabs share the same list view and return from the info grid to it; only the data
        // source differs.
        _scrollEquipTransform.gameObject.SetActive(true);
        _scrollInfoTransform.gameObject.SetActive(false);

        RefreshAvatarList();
    }

    /// <summary>
    /// Replaces the whole list with a fresh GridListView for the given sets. A null or empty input
    /// returns early and keeps the previous list on screen.
    /// </summary>
    private void SetListView(List<DressRoomData> dressRoomDataList)
    {
        if (dressRoomDataList == null || (dressRoomDataList != null && dressRoomDataList.Count == 0))
            return;

        List<ListItemData> datas;
        if (null != listView)
        {
            datas = listView.GetItemDatas();
            datas.Clear();
            datas = null;

            // The old component is destroyed and a new one added, and the scrollbar is reset to
            // the top with a full-size bar before the new list takes over.
            listView.RemoveAllChild();
            Object.Destroy(listView);
            listView = null;

            scrollbar.value = 0;
            scrollbar.barSize = 1;
        }
        listView = listViewGameObject.AddComponent<GridListView>();

        listView.onItemAdded = OnListItemAdded;
        listView.onItemUpdated = OnListItemUpdated;
        listView.onItemClicked = OnListItemClicked;

        // Fixed layout in UI units: up to 6 lines in a 645x550 area, with 592x120 rows.
        ListProperties listProp = new ListProperties();
        listProp.isVertical = true;
        listProp.max_lineCount = 6;
        listProp.itemTopPosition = -10;
        listProp.listHeight = 550;
        listProp.listWidth = 645;
        listProp.itemWidth = 592;
        listProp.itemHeight = 120;
        listProp.itemPosZ = 0f;

        datas = new List<ListItemData>();
        for (int i = 0; i < dressRoomDataList.Count; i++)
        {
            // Hidden sets are skipped, so their rows never appear.
            if (dressRoomDataList[i].isVisible == false)
            {
                continue;
            }
            var listItemData = new DressRoomListItemData(i, dressRoomDataList[i]);
            datas.Add(listItemData);
        }
        datas.Capacity = datas.Count;
        // Renumbers indices to contiguous list positions; for example, source sets [visible,
        // hidden, visible] first get 0 and 2, then become 0 and 1.
        for (int i = 0; i < datas.Count; i++)
        {
            datas[i].index = i;
        }
        listView.CreateList<DressRoomListItem>(dressRoomListItemPrefab, listProp, datas, scrollbar);

    }

    /// <summary>
    /// Binds the row's detail button to UpdateInfoScrollView by method name, with the row's
    /// DressRoomData as its single parameter, so that method's name and signature must stay in step
    /// with this string.
    /// </summary>
    private void OnListItemAdded(ListItem listItem)
    {
        DressRoomListItem dressRoomListItem = listItem as DressRoomListItem;
        DressRoomListItemData dressRoomListItemData = dressRoomListItem.GetData() as DressRoomListItemData;

        EventDelegate detailEvent = new EventDelegate(this, "UpdateInfoScrollView");
        detailEvent.parameters[0] = new EventDelegate.Parameter(dressRoomListItemData.info);
        dressRoomListItem.SetButtonEvent(detailEvent);
    }

    /// <summary>
    /// Rows are rebound when their data changes, so the detail delegate is rebuilt here with the
    /// new DressRoomData.
    /// </summary>
    private void OnListItemUpdated(ListItem listItem)
    {
        DressRoomListItem dressRoomListItem = listItem as DressRoomListItem;
        DressRoomListItemData dressRoomListItemData = dressRoomListItem.GetData() as DressRoomListItemData;

        EventDelegate detailEvent = new EventDelegate(this, "UpdateInfoScrollView");
        detailEvent.parameters[0] = new EventDelegate.Parameter(dressRoomListItemData.info);
        dressRoomListItem.SetButtonEvent(detailEvent);
    }

    /// <summary>
    /// Applies every part of the clicked set to the actor body with show = true, then redraws the
    /// list so each row's view icons match the body.
    /// </summary>
    private void OnListItemClicked(ListItem listItem)
    {
        DressRoomListItem dressRoomListItem = listItem as DressRoomListItem;
        DressRoomListItemData dressRoomListItemData = dressRoomListItem.GetData() as DressRoomListItemData;

        for (int i = 0; i < dressRoomListItemData.info.listItemId.Count; i++)
        {
            if (dressRoomListItemData.info.equipItem == true)
            {
                //Equip
                playerActor.characterData.GetActorBody().DressRoomEquipPartsChange(dressRoomListItemData.info.listItemId[i], true);
            }
            else
            {
                //Avatar
                playerActor.characterData.GetActorBody().DressRoomAvatarPartsChange(dressRoomListItemData.info.listItemId[i], true);
            }
        }

        listView.Redraw();
    }

    private void RefreshEquipList()
    {
        var dressList = TableManager.instance.GetTable<DressRoomTable>().GetEquipDressRoomDataList(selectedClass);

        SetListView(dressList);
    }

    private void RefreshAvatarList()
    {
        var dressList = TableManager.instance.GetTable<DressRoomTable>().GetAvatarDressRoomDataList(selectedClass);

        SetListView(dressList);
    }

    /// <summary>
    /// Switches from the list to the info grid and builds one row per part: name, rarity or avatar
    /// icon, an ownership blind and a preview toggle bound to a new SelectedObj.
    /// </summary>
    void UpdateInfoScrollView(DressRoomData roomData)
    {
        // Cleared together with the grid, so entries never point at destroyed check icons.
        checkObjectList.Clear();

        _scrollEquipTransform.gameObject.SetActive(false);
        _scrollInfoTransform.gameObject.SetActive(true);
        infoGrid.DeleteAllChild();

        ItemTableList itemList = TableManager.instance.GetTable<ItemTableList>();
        for (int i = 0; i < roomData.listItemId.Count; i++)
        {
            GameObject infoGridItem = NGUITools.AddChild(infoGrid.gameObject, infoGridItemObject);

            var equipNameLabel = infoGridItem.transform.Find("ItemName").GetComponent<UILabel>();
            UIEquipIcon equipIcon = infoGridItem.transform.Find("ItemBox/EquipIcon").GetComponent<UIEquipIcon>();
            UIAvatarIcon avatarIcon = infoGridItem.transform.Find("ItemBox/AvatarIcon").GetComponent<UIAvatarIcon>();
            UIButton previewCheckButton = infoGridItem.transform.Find("BtnPreview").GetComponent<UIButton>();
            var checkActive = infoGridItem.transform.Find("BtnPreview/IconChack").gameObject;

            bool isGained = false;
            Transform blind = null;
            if (roomData.equipItem)
            {
                isGained = GameManager.instance.playerData.IsGainedEquipItem(roomData.listItemId[i]);
                var equipdata = itemList.GetEquipBase(roomData.listItemId[i]);
                // The label text comes from the first entry returned for the item's name string
                // id.
                var itemstring = TableManager.instance.GetTable<String2Table>().GetItemStringData(equipdata.nameStringId);
                equipNameLabel.SetTextTag(equipdata.nameStringId + "(name)", itemstring[0]);

                EquipData tempData = new EquipData(roomData.listItemId[i]);
                equipIcon.UpdateEquipData(tempData, IconDisplayType.RARITY);

                blind = equipIcon.gameObject.transform.Find("Blind");
            }
            else
            {
                isGained = GameManager.instance.playerData.IsGainedAvatarItem(roomData.listItemId[i]);
                var avatardata = itemList.GetAvatar(roomData.listItemId[i]);
                var itemstring = TableManager.instance.GetTable<String2Table>().GetItemStringData(avatardata.nameStringId);
                equipNameLabel.SetTextTag(avatardata.nameStringId + "(name)", itemstring[0]);

                AvatarData tempData = new AvatarData(roomData.listItemId[i]);
                avatarIcon.UpdateAvatarData(tempData);

                blind = avatarIcon.gameObject.transform.Find("Blind");
            }

            if (blind != null)
            {
                // The blind covers the icon when the part is not owned; a part without a Blind
                // child gets no such marking.
                blind.gameObject.SetActive(!isGained);
            }

            // Both icon widgets exist in every row; only the one matching the set's kind stays
            // visible.
            equipIcon.gameObject.SetActive(roomData.equipItem);
            avatarIcon.gameObject.SetActive(!roomData.equipItem);

            // check show
            bool checkShow = false;
            if (playerActor != null)
            {
                checkShow = playerActor.characterData.GetActorBody().IsShowItem(roomData.listItemId[i], roomData.equipItem);
            }
            checkActive.SetActive(checkShow);

            var selectObj = new SelectedObj();
            selectObj.IsEquipItem = roomData.equipItem;
            selectObj.ItemID = roomData.listItemId[i];
            selectObj.CheckObj = checkActive;
            checkObjectList.Add(selectObj);

            previewCheckButton.onClick.Clear();

            // Bound by method name, like the detail button, with this row's SelectedObj as its
            // parameter.
            EventDelegate previewEvent = new EventDelegate(this, "ShowPreViewItem");
            previewEvent.parameters[0] = new EventDelegate.Parameter(selectObj);
            previewCheckButton.onClick.Add(previewEvent);
            
            infoGridItem.SetActive(true);
        }
        infoGrid.Reposition();
        // Resets the scroll offset so a new set's info starts at the top, not at the previous
        // scroll position.
        infoScrollView.ResetPosition();
    }

    /// <summary>
    /// Flips the row's check icon and passes the new state to the body, so the icon and the body
    /// stay in step: checked means the part is being shown.
    /// </summary>
    void ShowPreViewItem(SelectedObj selectedObj)
    {
        if(playerActor == null)
        {
            return;
        }

        var checkActive = !selectedObj.CheckObj.activeSelf;
        selectedObj.CheckObj.SetActive(checkActive);

        // checkObjectList keeps every toggled part, so OnClickReset can revisit them.
        if (!checkObjectList.Contains(selectedObj)) { checkObjectList.Add(selectedObj); }

        if (selectedObj.IsEquipItem)
        {
            playerActor.characterData.GetActorBody().DressRoomEquipPartsChange(selectedObj.ItemID, checkActive);
        }
        else
        {
            playerActor.characterData.GetActorBody().DressRoomAvatarPartsChange(selectedObj.ItemID, checkActive);
        }
    }

    /// <summary>
    /// Ignores repeat calls while already zoomed, then recomputes the camera targets for the zoomed
    /// pose.
    /// </summary>
    public void OnZoomIn()
    {
        if (_zoomIn)
        {
            return;
        }

        _zoomIn = true;

        SetTargetTrans(_zoomIn);
    }

    /// <summary>
    /// Picks the normal or zoomed camera anchor for the current orientation. Landscape FOV also
    /// grows with UI height; for example, uirootHeight 800 gives 30 + (800 - 720) / 20 = 34, while
    /// portrait uses 40 unchanged.
    /// </summary>
    void SetTargetTrans(bool isZoom,bool isSetCamera = false)
    {
        var arrayNum = 0;
        if(RotationManager.Instance.isLandscape == false)
        {
            arrayNum = 1;
        }

        if (isZoom)
        {
            _targetPosition = _cameraZoomTransform[arrayNum].position;
            _targetRotation = _cameraZoomTransform[arrayNum].rotation;
        }
        else
        {
            _targetPosition = _cameraTransform[arrayNum].position;
            _targetRotation = _cameraTransform[arrayNum].rotation;
        }

        if (RotationManager.Instance.isLandscape)
        {
            _targetFOV = _fovValue[arrayNum];
            _targetFOV += (RotationManager.Instance.uirootHeight - 720) / 20f;

        }
        else
        {
            _targetFOV = _fovValue[arrayNum];
        }
    }

    /// <summary>
    /// Mirror of OnZoomIn: it only acts while zoomed, then recomputes targets for the normal pose.
    /// </summary>
    public void OnZoomOut()
    {
        if (_zoomIn == false)
        {
            return;
        }

        _zoomIn = false;

        SetTargetTrans(_zoomIn);
    }

    /// <summary>
    /// Hides the title, back button and side panels, and records the drag collider's size before
    /// UpdatePrepareScreenShot enlarges it for screenshot mode.
    /// </summary>
    public void BeginPrepareScreenShot()
    {
        _beganPrepareScreenShot = true;

        if (_hideObjPrepareScreenShot == null)
        {
            _hideObjPrepareScreenShot = new List<GameObject>();
            _hideObjPrepareScreenShot.Add(transform.Find("TopTitleBox").gameObject);
            _hideObjPrepareScreenShot.Add(transform.Find("ButtonBack").gameObject);
            _hideObjPrepareScreenShot.Add(transform.Find("LeftBox").gameObject);
            _hideObjPrepareScreenShot.Add(transform.Find("RightBox").gameObject);
        }
        for (int i = 0; i < _hideObjPrepareScreenShot.Count; i++)
        {
            _hideObjPrepareScreenShot[i].SetActive(false);
        }

        Transform previewRect = transform.Find("PreviewRect");
        _oldPreviewRectSize = previewRect.GetComponent<UnityEngine.BoxCollider>().size;

        UpdatePrepareScreenShot();
    }

    /// <summary>
    /// Only acts during screenshot prep. In landscape it widens the drag collider to 900 and
    /// centres it horizontally; in portrait it makes it 800 tall and centres it vertically.
    /// OnOrientationChanged calls it again to fit the new orientation.
    /// </summary>
    void UpdatePrepareScreenShot()
    {
        if (_beganPrepareScreenShot)
        {
            Transform previewRect = transform.Find("PreviewRect");
            _oldPreviewRectPos = previewRect.localPosition;

            if (RotationManager.Instance.isLandscape)
            {
                previewRect.GetComponent<UnityEngine.BoxCollider>().size = new Vector3(900, _oldPreviewRectSize.y, _oldPreviewRectSize.z);
                previewRect.localPosition = new Vector3(0, _oldPreviewRectPos.y, _oldPreviewRectPos.z);
            }
            else
            {
                previewRect.GetComponent<UnityEngine.BoxCollider>().size = new Vector3(_oldPreviewRectSize.x, 800, _oldPreviewRectSize.z);
                previewRect.localPosition = new Vector3(_oldPreviewRectPos.x, 0, _oldPreviewRectPos.z);
            }
        }
    }

    /// <summary>
    /// Shows the hidden panels again and restores the collider size; the position is recomputed for
    /// the current orientation rather than taken from _oldPreviewRectPos.
    /// </summary>
    public void EndPrepareScreenShot()
    {
        _beganPrepareScreenShot = false;

        for (int i = 0; i < _hideObjPrepareScreenShot.Count; i++)
        {
            _hideObjPrepareScreenShot[i].SetActive(true);
        }

        UpdatePreviewRectPosition();
        previewRectObject.GetComponent<UnityEngine.BoxCollider>().size = _oldPreviewRectSize;
    }

    /// <summary>
    /// Places the drag area left of centre in landscape and above centre in portrait, scaled
    /// through CalcPosScreenRatio.
    /// </summary>
    void UpdatePreviewRectPosition()
    {
        if (RotationManager.Instance.isLandscape)
        {
            previewRectObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -312f, 8f );
        }
        else
        {
            previewRectObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 0, 255f );
        }
    }
    

    public void OnClickScreenShot()
    {
        WindowScreenShot window = WindowManager.instance.GetWindow<WindowScreenShot>();
        window.InitWindowScreenShot();
        window.SetWindowActive(true);
        if (SalonHud.instance != null)
        {
            SalonHud.instance.OnCenter();
        }
    }

    /// <summary>
    /// Calls OnChangedAvatar on the character data, then refreshes whichever view is open: it
    /// redraws the list, or re-syncs the info grid's check icons.
    /// </summary>
    public void OnClickReset()
    {
        playerActor.characterData.OnChangedAvatar();

        if (_scrollEquipTransform.gameObject.activeSelf)
        {
            listView.Redraw();
        }
        else
        {
            // Walking backwards lets RemoveAt drop parts that are no longer shown without skipping
            // the entry that moves into the freed slot.
            for (int i = checkObjectList.Count-1; i >= 0 ; i--)
            {
                // check show
                var checkShow = playerActor.characterData.GetActorBody().IsShowItem(checkObjectList[i].ItemID, checkObjectList[i].IsEquipItem);
                checkObjectList[i].CheckObj.SetActive(checkShow);

                if (checkShow == false) { checkObjectList.RemoveAt(i); }
            }
        }
    }

    /// <summary>
    /// Moves the panels and buttons to the fixed per-orientation positions, refits the drag area
    /// and screenshot layout, and recomputes the camera targets.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape)
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
            _backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587, 330);
            _rightBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(190, 0);

            _rightBoxObj.transform.Find("BtnReset").localPosition = new Vector3(390, -193);
            _rightBoxObj.transform.Find("BtnChange").localPosition = new Vector3(390, -310);

            screenShotBtn.transform.localPosition = new Vector3(-576, -315);
            characterNameObj.transform.localPosition = new Vector3(-382, -315);
        }
        else
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306, 608);
            _rightBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -285);

            _rightBoxObj.transform.Find("BtnReset").localPosition = new Vector3(275, 455);
            _rightBoxObj.transform.Find("BtnChange").localPosition = new Vector3(275, 338);

            screenShotBtn.transform.localPosition = new Vector3(-290, 40);
            characterNameObj.transform.localPosition = new Vector3(0, 40);
        }

        UpdatePreviewRectPosition();
        UpdatePrepareScreenShot();

        // During screenshot prep the right box must stay hidden, so the reactivation and camera
        // update below are skipped.
        if (_beganPrepareScreenShot)
        {
            return;
        }

        // Deactivating and reactivating the right box runs Unity's OnDisable and OnEnable on its
        // children after the move.
        _rightBoxObj.SetActive(false);
        _rightBoxObj.SetActive(true);

        SetTargetTrans(_zoomIn, true);
    }



}
