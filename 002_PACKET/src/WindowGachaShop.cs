/*
 * Runs the gacha shop screen. It builds a scrollable grid of purchasable boxes from
 * RandomBoxInfoTable for the selected category tab, shows a timed, rotating 3D preview of each
 * box's featured rewards, and can place the player's character in the scene wearing a previewed
 * item. OnPlayGacha rechecks discount state, inventory space, cash and the sale period, asks for
 * confirmation and sends a cash gacha request; OnRecvGacha or OnRecvPandora then apply the
 * response to player data and start the card directing. The directing prefabs are loaded on demand
 * by LoadDirecting and, on low-memory devices, released by UnloadDirecting after
 * FinishCardDirecting. Shared fields such as _lastGachaType, _selectPageIndex and the discount
 * flags tie the grid, the price labels and the purchase checks together, so RefreshGacha has to
 * run before prices or purchases read them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowGachaShop)]
public class WindowGachaShop : BaseMainWindow
{
    #region const
    #region old
    /// <summary>
    /// Purchase mode of a box. One and Ten set _gachaCount to 1 and 10 in OnPlayGacha and use
    /// separate prices and discount counters in GetPrice. Ticket is priced at one ticket and is
    /// checked against the player's etc item count instead of cash.
    /// </summary>
    private enum PriceType
    {
        One = 0,
        Ten = 1,
        Ticket = 2
    }
    #endregion
    #endregion

    #region vars

    #region old
    private ItemTableList _ItemTableList;

    public UI_CheckBoxGroup checkBoxGroup;

    public UITexture gachaImg;
    public UILabel ticketCount;
    public UILabel nameLabel;

    public UIButton leftArrowButton;
    public UIButton rightArrowButton;

    public GameObject optionObject;
    public UILabel optionLabel;

    public GameObject setOptionObject;
    public GameObject avatarFixOptionObject;
    public UILabel[] setOptionLabel;
    public UILabel[] setOptionSetLabel;
    public UILabel[] fixOptionLabel;

    public GameObject previewLightObject;

    public UITexture directingTextureUi;
    public GachaResult gachaResult;

    /// <summary>
    /// Component on the directing object that PlayCardDirecting spawns. Its Rank2EffectIndex picks
    /// the result effect in ShowCardEffect, and FinishCardDirecting destroys its GameObject.
    /// </summary>
    public GachaCardDirecting gachaCardDirecting { get; private set; }

    /// <summary>
    /// LoadDirecting fills both directing prefab fields and UnloadDirecting sets them back to null.
    /// PlayCardDirecting instantiates them, so they must be loaded first, which
    /// PlayCardDirectingAsync makes sure of.
    /// </summary>
    private GameObject _newGachaCardDirectingPrefab;
    private GameObject _pandoraDirectingPrefab;
    /// <summary>
    /// Hidden result cards created for each directing. OpenOneCardDirecting fills and shows them,
    /// and FinishCardDirecting destroys them. A Pandora directing creates both cards, while an
    /// equip or avatar directing creates only one.
    /// </summary>
    private UIEquipCard _equipCard;
    private UIAvatarCard _avatarCard;
    /// <summary>
    /// Number of draws sent with the request: 1 or 10, and 0 for tickets. The receive handlers also
    /// use it for the analytics value and for daily mission progress.
    /// </summary>
    private int _gachaCount;


    private Transform _cameraTransform;
    private Transform _cameraPotTransform;
    private Transform _characterTransform;
    private Transform _equipTransform;
    private Camera _camera;
    private bool _isStartingGachaShopRScene = false;
    private Vector3 _targetPosition;
    private Quaternion _targetRotation;
    private float _targetFOV;

    private UIGrid _gachaBoxInfoGrid;
    private GameObject _gachaBoxInfoPrefab;
    private UIGrid _gachaImgGrid;
    private UIScrollView _gachaBoxScrollView;
    private GameObject _gachaBoxPrefab;
    /// <summary>
    /// Position of the selected box inside the list that GetGachaBoxList returns for the current
    /// tab. On the All tab it indexes the combined Weapon, Armor, Pandora order. RefreshGacha
    /// resets it to 0.
    /// </summary>
    private int _selectPageIndex = 0;
    private UIScrollView _popWarningScrollView;
    private GameObject _popWarningObj;
    private GameObject _leftBox;
    private GameObject _rightBox;
    private GameObject _titleBoxObj;
    private GameObject _leftInfoBoxObj;
    private GameObject _leftSetInfoBoxObj;
    private GameObject _buttonShowObj;
    private GameObject _buttonListObj;

    private GameObject _buttonAllGacharObj;
    private GameObject _buttonWeaponGacharObj;
    private GameObject _buttonArmorGacharObj;
    private GameObject _buttonPandoraGacharObj;

    private UISprite _pickupSprite;

    /// <summary>
    /// Box lists per single gacha type, rebuilt by UpdateGachaDataList. It has no All key;
    /// GetGachaBoxList builds the All view on demand.
    /// </summary>
    private Dictionary<GachaType, List<GachaBoxData>> _gachaBoxList = new Dictionary<GachaType, List<GachaBoxData>>();

    /// <summary>
    /// Busy flag for a purchase. OnPlayGacha sets it once its discount checks pass, and it is
    /// cleared on every later abort, on the No answer, and in the receive handlers. While it is
    /// set, new purchases and the box info popup are ignored.
    /// </summary>
    private bool _isActiveGachaPopup = false;
    private PopGachaList _popGachaList;

    private UILabel _bookletDescLabel;
    private GameObject _statusBoxObj;
    private UISprite _itemMarkSprite;

    /// <summary>
    /// _bLoadedDirecting is true from the start of LoadDirecting until UnloadDirecting finishes.
    /// _bUnloadingDirecting is true only while an unload runs, and PlayCardDirectingAsync waits on
    /// it before loading again.
    /// </summary>
    private bool _bLoadedDirecting = false;
    private bool _bUnloadingDirecting = false;
    #endregion


    /// <summary>
    /// 리모트 푸시 등에서 설정하여 가챠샵 오픈 시 자동으로 해당 뽑기 보이도록 하자
    /// </summary>
    public static string reservedShowGachaTypeStr;

    /// <summary>
    /// Preview cycle state. _previewIndex points into _currentPreviewItemList (the previewItemData
    /// of the selected box), and _currentRemainTime counts down to the next automatic switch, which
    /// happens every _defaultChangeTime seconds.
    /// </summary>
    private int _previewIndex;
    private float _currentRemainTime;
    private List<RandomBoxItemData> _currentPreviewItemList = null;
    private GameObject _currentPreviewItem = null;
    private bool _isDraggingPreview = false;
    /// <summary>
    /// Starts as a value no tab selects, so GetGachaBoxList finds nothing for it until
    /// InitPreviewItem records the tab that the preview list came from.
    /// </summary>
    private GachaType _lastPreviewItemType = (GachaType)(-1);
    private float _defaultChangeTime = 5.0f;
    /// <summary>
    /// Table name of the box most recently sent to the server. The receive handlers join it with
    /// the draw count to form the analytics event value.
    /// </summary>
    private string _metapsGachaTable;

    private GameObject _cardEffectObject;

    public float _draggingPreivewSpeed = 1.0f;

    /// <summary>
    /// _showPreview is true while the player's actor stands in the shop scene. The _prev fields
    /// keep the actor's transform, active state, position, rotation, NavMeshAgent and the
    /// controller actor's position, so HideSelectedCharacter can put everything back.
    /// </summary>
    private bool _showPreview;
    private Transform _prevTransform;
    private bool _prevActive;
    private Vector3 _prevPosition;
    private Quaternion _prevRotation;
    private NavMeshAgent _prevNavMeshAgent;
    private Vector3 _prevLookAt;
    private CharacterData _characterData;
    private ActorController _actorController;

    private Vector3 _equipPreviewOffsetY = new Vector3(0, 0.52f, 0);

    private StringBuilder cachedString = new StringBuilder();
    /// <summary>
    /// Tab and price mode of the last grid build or purchase. Retry repeats a purchase with them,
    /// and UpdatePriceLabel and GetPrice calls price with _lastGachaType.
    /// </summary>
    private GachaType _lastGachaType = GachaType.All;
    private PriceType _lastPriceType = PriceType.One;

    private bool changed = false;

    /// <summary>
    /// Discount state last shown on the price buttons, written by UpdatePriceLabel and
    /// OnGacha1/OnGacha10. OnPlayGacha compares it with a freshly computed state to notice a
    /// discount that started or ended after the labels were drawn.
    /// </summary>
    private bool _currentDiscount_1 = false;
    private bool _currentDiscount_10 = false;
    #endregion

    #region virtual functions
    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_GACHA;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_GACHA;
    }
    #endregion

    #region functions
    /// <summary>
    /// With All, the Weapon, Armor and Pandora lists are concatenated into a new list on every
    /// call, so changes to it do not reach the stored data. For a single type the stored list
    /// itself is returned, and types with no entry give null through TryGetValue.
    /// </summary>
    private List<GachaBoxData> GetGachaBoxList(GachaType type)
    {
        List<GachaBoxData> result = null;
        if (type == GachaType.All)
        {
            result = new List<GachaBoxData>();
            if (_gachaBoxList.ContainsKey(GachaType.Weapon))
            {
                result.AddRange(_gachaBoxList[GachaType.Weapon]);
            }

            if (_gachaBoxList.ContainsKey(GachaType.Armor))
            {
                result.AddRange(_gachaBoxList[GachaType.Armor]);
            }

            if (_gachaBoxList.ContainsKey(GachaType.PandoraChest))
            {
                result.AddRange(_gachaBoxList[GachaType.PandoraChest]);
            }
        }
        else
        {
            _gachaBoxList.TryGetValue(type, out result);
        }

        return result;
    }
    #region life cycle
    // Use this for initialization
    void Awake()
    {
        if (_cameraTransform == null)
        {
            _cameraTransform = GameObject.Find("Scene_Asset/CharacterCreateViwe/GacharShop/CameraPos").transform;
        }
        if (_cameraPotTransform == null)
        {
            _cameraPotTransform = GameObject.Find("Scene_Asset/CharacterCreateViwe/GacharShop/CameraPos_POT").transform;
        }
        if (_characterTransform == null)
        {
            _characterTransform = GameObject.Find("Scene_Asset/CharacterCreateViwe/GacharShop/CharacterPos").transform;
        }
        if (_equipTransform == null)
        {
            _equipTransform = GameObject.Find("Scene_Asset/CharacterCreateViwe/GacharShop/EquipPos").transform;
        }
        if (_camera == null)
        {
            _camera = transform.Find("Camera3D").GetComponent<Camera>();
        }
        if (_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("TitleBox").gameObject;
        }
        if (_leftInfoBoxObj == null)
        {
            _leftInfoBoxObj = transform.Find("Window/LeftBox/InfoBox").gameObject;
        }
        if (_leftSetInfoBoxObj == null)
        {
            _leftSetInfoBoxObj = transform.Find("Window/LeftBox/SetInfoBox").gameObject;
        }
        if (_buttonShowObj == null)
        {
            _buttonShowObj = transform.Find("Window/ButtonShow").gameObject;
        }
        if (_buttonListObj == null)
        {
            _buttonListObj = transform.Find("Window/ButtonList").gameObject;
        }

        if (_leftBox == null)
        {
            _leftBox = transform.Find("Window/LeftBox").gameObject;
        }
        if (_rightBox == null)
        {
            _rightBox = transform.Find("Window/RightBox").gameObject;
        }
        if (_popWarningScrollView == null)
        {
            _popWarningScrollView = transform.Find("PopWarning/Window/Scroll View").GetComponent<UIScrollView>();
        }
        if (_gachaBoxScrollView == null)
        {
            _gachaBoxScrollView = transform.Find("Window/RightBox/Scroll View").GetComponent<UIScrollView>();
        }
        if (_popWarningObj == null)
        {
            _popWarningObj = transform.Find("PopWarning").gameObject;
        }
        if (_buttonAllGacharObj == null)
        {
            _buttonAllGacharObj = transform.Find("Window/RightBox/Category/ButtonAll").gameObject;
        }
        if (_buttonWeaponGacharObj == null)
        {
            _buttonWeaponGacharObj = transform.Find("Window/RightBox/Category/ButtonWeapon").gameObject;
        }
        if (_buttonArmorGacharObj == null)
        {
            _buttonArmorGacharObj = transform.Find("Window/RightBox/Category/ButtonArmor").gameObject;
        }
        if (_buttonPandoraGacharObj == null)
        {
            _buttonPandoraGacharObj = transform.Find("Window/RightBox/Category/ButtonPandora").gameObject;
        }
        if (_pickupSprite == null)
        {
            _pickupSprite = transform.Find("Window/LeftBox/IconPickUp").GetComponent<UISprite>();
        }
        if (_bookletDescLabel == null)
        {
            _bookletDescLabel = transform.Find("Window/RightBox/BookletDesc/Label").GetComponent<UILabel>();
        }
        if (_statusBoxObj == null)
        {
            _statusBoxObj = transform.Find("Window/LeftBox/StatusBox").gameObject;
        }
        if (_itemMarkSprite == null)
        {
            _itemMarkSprite = transform.Find("Window/ItemName/Mark").GetComponent<UISprite>();
        }

        // The handler is bound by method name through EventDelegate, so renaming ShowPopupWarning
        // silently breaks the warning button.
        var button = transform.Find("Window/LeftBox/ButtonWarning").GetComponent<UIButton>();
        button.onClick.Add(new EventDelegate(this, "ShowPopupWarning"));

    }

    void Start()
    {
        // Each drag on the preview area goes to both drag handlers. OnDragPreviewPlayer acts only
        // while the character preview is shown, and OnDragPreviewItem turns the floating item.
        GameObject previewRect = transform.Find("Window/PreviewRect").gameObject;
        UIEventListener.Get(previewRect).onDrag += this.OnDragPreviewPlayer;
        UIEventListener.Get(previewRect).onDrag += this.OnDragPreviewItem;
        UIEventListener.Get(previewRect).onDragEnd += this.OnDragEndPreviewItem;
        UIEventListener.Get(previewRect).onClick += this.OnClickPreviewItem;
    }

    // Update is called once per frame
    void Update()
    {
        UpdatePreviewItem();
    }

    /// <summary>
    /// (재)오픈시 ABTest 정보에 따라 UI 갱신 
    /// </summary>
    private void UpdateGachaDataList()
    {
        // Dictionary.Add throws on an existing key, so the map is cleared before it is rebuilt
        // from RandomBoxInfoTable for the three single types.
        _gachaBoxList.Clear();
        _gachaBoxList.Add(GachaType.Weapon, TableManager.instance.GetTable<RandomBoxInfoTable>().GetGachaBoxList(GachaType.Weapon));
        _gachaBoxList.Add(GachaType.Armor, TableManager.instance.GetTable<RandomBoxInfoTable>().GetGachaBoxList(GachaType.Armor));
        _gachaBoxList.Add(GachaType.PandoraChest, TableManager.instance.GetTable<RandomBoxInfoTable>().GetGachaBoxList(GachaType.PandoraChest));
    }

    void OnEnable()
    {
        // Box data is reloaded each time the window becomes active, and the layout is applied at
        // once for the current orientation instead of waiting for the next rotation event.
        UpdateGachaDataList();

        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        // Unsubscribes the handler added in OnEnable so a disabled window is not relaid out on
        // rotation.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// Resolves the remaining widgets and the grid item prefab on first use, picks the starting
    /// tab, then resets the selection and discount flags before RefreshGachaInfo builds the grid
    /// and prices.
    /// </summary>
    public override void Init(object init)
    {
        if (_ItemTableList == null)
        {
            _ItemTableList = TableManager.instance.GetTable<ItemTableList>();
        }

        if (_gachaBoxInfoGrid == null)
        {
            _gachaBoxInfoGrid = transform.Find("PopGachaList/Window/Scroll View/Grid").GetComponent<UIGrid>();
        }
        if (_gachaImgGrid == null)
        {
            _gachaImgGrid = transform.Find("Window/RightBox/Scroll View/Grid").GetComponent<UIGrid>();
        }
        if (_gachaBoxPrefab == null)
        {
            _gachaBoxPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GachaBoxItem");
        }
        if (_popGachaList == null)
        {
            _popGachaList = transform.Find("PopGachaList").GetComponent<PopGachaList>();
        }

        int checkIndex = 0;
        // The reserved tab name is matched without regard to case and consumed once: weapon gives
        // tab 1, armor 2, pandora 3, and any other text leaves tab 0. It is cleared afterwards, so
        // later openings start on tab 0 again.
        if (!string.IsNullOrEmpty(reservedShowGachaTypeStr))
        {
            string lowerGachaType = reservedShowGachaTypeStr.ToLower();
            switch (lowerGachaType)
            {
                case "weapon":
                    checkIndex = 1;
                    break;
                case "armor":
                    checkIndex = 2;
                    break;
                case "pandora":
                    checkIndex = 3;
                    break;
            }
            reservedShowGachaTypeStr = string.Empty;
        }

        checkBoxGroup.SetCheckBoxState(checkIndex, false);
        _selectPageIndex = 0;
        _currentDiscount_1 = false;
        _currentDiscount_10 = false;
        RefreshGachaInfo();

        directingTextureUi.gameObject.SetActive(false);
        _isStartingGachaShopRScene = false;
        _isActiveGachaPopup = false;

        this.UpdateNavigatorIcon();
    }

    /// <summary>
    /// The flag is set before the first yield, so a second call made while the first is still
    /// loading returns at once.
    /// </summary>
    IEnumerator LoadDirecting()
    {
        if (_bLoadedDirecting)
            yield break;

        _bLoadedDirecting = true;
        Overlay.instance.ActivateLoadingIndicator(true, "LoadDirecting");

        //로딩시 메모리 확보되지 않아 크래시 발생하던 문제 
        bool bLowMemory = PlatformManager.Instance.GetLowMemoryLevel() > 0;
        // On low memory the resource cache is emptied and a few frames pass before
        // Resources.UnloadUnusedAssets, so memory is reclaimed before the large directing prefabs
        // load.
        if (bLowMemory)
        {
            jRes.ClearData();

            yield return null;
            yield return null;
            yield return null;
            yield return Resources.UnloadUnusedAssets();
        }

        if (_newGachaCardDirectingPrefab == null)
        {
            string prefabName = "Directing/RenewalGacha";
            // The asynchronous load is awaited first, and the synchronous LoadData that follows
            // then returns the finished asset. On low memory the cache entry is freed right away,
            // while the field keeps the prefab reference.
            yield return jRes.LoadDataAsync<GameObject>(prefabName);
            _newGachaCardDirectingPrefab = jRes.LoadData<GameObject>(prefabName);
            //용량이 커서 작업 완료시마다 해제 
            if (bLowMemory)
                jRes.FreeData(prefabName);
        }
        if (_pandoraDirectingPrefab == null)
        {
            string prefabName = "Directing/PandoraGacha";
            yield return jRes.LoadDataAsync<GameObject>(prefabName);
            _pandoraDirectingPrefab = jRes.LoadData<GameObject>(prefabName);
            //용량이 커서 작업 완료시마다 해제 
            if(bLowMemory)
                jRes.FreeData(prefabName);
        }

        Overlay.instance.ActivateLoadingIndicator(false, "LoadDirecting");
    }

    /// <summary>
    /// The prefab references are dropped before UnloadUnusedAssets so the assets are no longer
    /// referenced. _bLoadedDirecting is reset only at the end, so the next directing loads them
    /// again.
    /// </summary>
    IEnumerator UnloadDirecting()
    {
        _bUnloadingDirecting = true;
        _newGachaCardDirectingPrefab = null;
        _pandoraDirectingPrefab = null;
        jRes.ClearData();

        yield return null;
        yield return null;
        yield return null;
        yield return Resources.UnloadUnusedAssets();

        _bLoadedDirecting = false;
        _bUnloadingDirecting = false;
    }

    public void Clear()
    {

    }

    /// <summary>
    /// Clears any directing flag that was left set, then switches the scene to shop lighting and
    /// camera placement.
    /// </summary>
    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        UIHelper.instance.isPlayingDirecting = false;

        StartGachaShopRScene();
    }

    /// <summary>
    /// The character preview is undone first so the borrowed actor returns to its place. A
    /// directing still running is finished, which destroys its objects, before the village lighting
    /// and HUD come back.
    /// </summary>
    public override void OnExitWindow()
    {
        HideSelectedCharacter();

        // 대기없이 오른쪽으로 이동하면 playRateDirection가 켜져있을 수 있다.
        if (UIHelper.instance.isPlayingDirecting)
            FinishCardDirecting(null);

        UIHelper.instance.isPlayingDirecting = false;

        EndGachaShopRScene();
    }

    public override void OnPauseWindow()
    {
        HideSelectedCharacter();

        if (UIHelper.instance.isPlayingDirecting)
            FinishCardDirecting(null);

        UIHelper.instance.isPlayingDirecting = false;

        EndGachaShopRScene();
    }

    /// <summary>
    /// Restores shop lighting and camera and redraws the grid, since discounts or periods may have
    /// changed while another window was on top.
    /// </summary>
    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        StartGachaShopRScene();
        RefreshGachaInfo();
    }

    /// <summary>
    /// Back is ignored during a directing. Otherwise a window popped by TryToPopWindow uses up the
    /// press, and only when nothing is popped does it go home.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (UIHelper.instance.isPlayingDirecting == true)
        {
            return;
        }

        if (TryToPopWindow() == true)
        {
            return;
        }

        WindowManager.instance.GotoHome();
    }

    private void ShowPopupWarning()
    {
        _popWarningObj.SetActive(true);
        _popWarningScrollView.ResetPosition();
    }

    /// <summary>
    /// Lights under the 3D camera, including inactive ones, are disabled and the ambient values are
    /// replaced. EndGachaShopRScene and FinishCardDirecting set these values again, so the three
    /// must be kept in step.
    /// </summary>
    public void StartGachaShopRScene()
    {
        _isStartingGachaShopRScene = true;
        RenderSettings.ambientLight = new Color(0.5647058823529412f, 0.4745098039215686f, 0.5450980392156862f);
        RenderSettings.ambientIntensity = 0.45f;

        foreach (var light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            light.enabled = false;
        }

        SetTargetTrans();
        VillageHud.instance.ShowUIWithoutTop(false);
    }

    /// <summary>
    /// In landscape the field of view grows with the UI root height, for example 30 + (1080 - 720)
    /// / 30 = 42 at a height of 1080. Portrait uses a separate anchor and a fixed 40.
    /// </summary>
    private void SetTargetTrans()
    {
        if (RotationManager.Instance.isLandscape)
        {
            _camera.transform.position = _cameraTransform.position;
            _camera.transform.rotation = _cameraTransform.rotation;
            _camera.fieldOfView = 30f + (RotationManager.Instance.uirootHeight - 720) / 30f;
        }
        else
        {
            _camera.transform.position = _cameraPotTransform.position;
            _camera.transform.rotation = _cameraPotTransform.rotation;
            _camera.fieldOfView = 40f;
        }
    }

    public void EndGachaShopRScene()
    {
        RenderSettings.ambientLight = new Color(0.5294117647058824f, 0.4156862745098039f, 0.4156862745098039f);
        RenderSettings.ambientIntensity = 0.7f;

        foreach (var light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            light.enabled = true;
        }

        // preview 오브젝트 등과 함께 GC시켜주자
        if(_currentPreviewItem != null)
        {
            Destroy(_currentPreviewItem);
        }

        _currentRemainTime = 0f;
        VillageHud.instance.ShowUIWithoutTop(true);
        _isStartingGachaShopRScene = false;
    }

    public void OnClickGachaShopRCancelButton()
    {
        StaticFunction.ProcessBackButton();
    }

    /// <summary>
    /// A tab change drops the character preview, rebuilds the grid from the first box, and gives
    /// the new preview a full interval before it cycles automatically.
    /// </summary>
    public void OnChangeCheckBox()
    {
        _selectPageIndex = 0;
        if (_showPreview == true)
        {
            HideSelectedCharacter();
        }

        RefreshGachaInfo();

        _currentRemainTime = _defaultChangeTime;
    }

    /// <summary>
    /// Only the index is used; data may be null, as in RefreshGachaInfo. The preview list is
    /// rebuilt for the selected box, the Select marker is turned on for the grid child at that
    /// index only, and the booklet text and rank mark are read from the list that InitPreviewItem
    /// just recorded.
    /// </summary>
    public void SelectGridItem(GachaBoxData data, int index)
    {
        _selectPageIndex = index;
        GachaType selectedGachaType = (GachaType)checkBoxGroup.GetSelectCheckBoxIndex();

        InitPreviewItem(selectedGachaType);
        ReCreatePreviewItem();

        int i;
        Transform child;
        // Grid children are built in list order by RefreshGacha, so child i stands for box i.
        for (i = 0; i < _gachaImgGrid.transform.childCount; i++)
        {
            child = _gachaImgGrid.GetChild(i);
            child.Find("GachaImg/Select").gameObject.SetActive(i == index);
        }

        List<GachaBoxData> boxDataList = GetGachaBoxList(_lastPreviewItemType);
        if (boxDataList != null)
        {
            _bookletDescLabel.SetTextByLocalizedString(boxDataList[_selectPageIndex].bookletDesc);
            if (boxDataList[_selectPageIndex].gachaType == GachaType.PandoraChest)
            {
                _itemMarkSprite.spriteName = "icon_ssmark";
            }
            else
            {
                _itemMarkSprite.spriteName = "icon_sssmark";
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch: one child per box, named by its index, with the select, 1x
    /// and 10x buttons wired by method name and box parameters. The event variants share the same
    /// delegates as the normal buttons.
    /// </summary>
    void RefreshGacha()
    {
        _gachaImgGrid.DeleteAllChild();

        GachaType gachaType = (GachaType)checkBoxGroup.GetSelectCheckBoxIndex();
        List<GachaBoxData> gachaBoxList = GetGachaBoxList(gachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < gachaBoxList.Count; ++i)
        {
            var obj = NGUITools.AddChild(_gachaImgGrid.gameObject, _gachaBoxPrefab);
            obj.transform.Find("GachaImg").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/UITextures/EventImg/" + gachaBoxList[i].illustName);
            obj.transform.Find("GachaImg/Select").gameObject.SetActive(false);

            obj.name = i.ToString();

            UIButton buttonClick = obj.transform.Find("GachaImg").GetComponent<UIButton>();
            buttonClick.onClick.Clear();
            // EventDelegate resolves SelectGridItem, OnGacha1 and OnGacha10 by name and fills
            // their parameters by position, so these methods must keep their names and their
            // (GachaBoxData, int) signature.
            EventDelegate eventClick = new EventDelegate(this, "SelectGridItem");
            eventClick.parameters[0] = new EventDelegate.Parameter(gachaBoxList[i]);
            eventClick.parameters[1] = new EventDelegate.Parameter(i);
            buttonClick.onClick.Add(eventClick);

            UIButton button1EA = obj.transform.Find("Button1EA").GetComponent<UIButton>();
            button1EA.onClick.Clear();
            EventDelegate event1 = new EventDelegate(this, "OnGacha1");
            event1.parameters[0] = new EventDelegate.Parameter(gachaBoxList[i]);
            event1.parameters[1] = new EventDelegate.Parameter(i);
            button1EA.onClick.Add(event1);

            button1EA = obj.transform.Find("Button1EA_Event").GetComponent<UIButton>();
            button1EA.onClick.Clear();
            button1EA.onClick.Add(event1);

            UIButton button10EA = obj.transform.Find("Button10EA").GetComponent<UIButton>();
            button10EA.onClick.Clear();
            EventDelegate event10 = new EventDelegate(this, "OnGacha10");
            event10.parameters[0] = new EventDelegate.Parameter(gachaBoxList[i]);
            event10.parameters[1] = new EventDelegate.Parameter(i);
            button10EA.onClick.Add(event10);

            button10EA = obj.transform.Find("Button10EA_Event").GetComponent<UIButton>();
            button10EA.onClick.Clear();
            button10EA.onClick.Add(event10);
        }

        // Lays out the new children and scrolls back to the start. _lastGachaType is set before
        // UpdateGachaPage because the price labels look up boxes through it.
        _gachaImgGrid.Reposition();
        _gachaBoxScrollView.SetDragAmount(0f, 0f, false);

        _selectPageIndex = 0;
        _lastGachaType = gachaType;

        UpdateGachaPage(true);
    }

    /// <summary>
    /// An empty or missing list returns before anything changes, so the previous grid stays on
    /// screen. RefreshGacha resets _selectPageIndex to 0, so the following SelectGridItem always
    /// selects the first box.
    /// </summary>
    public void RefreshGachaInfo()
    {
        GachaType gachaType = (GachaType)checkBoxGroup.GetSelectCheckBoxIndex();

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(gachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }
        _leftBox.SetActive(gachaBoxList.Count > 0);
        _rightBox.SetActive(gachaBoxList.Count > 0);
        
        if(_currentPreviewItem != null)
        {
            _currentPreviewItem.SetActive(gachaBoxList.Count > 0);
        }

        RefreshGacha();
        SelectGridItem(null, _selectPageIndex);
    }

    /// <summary>
    /// Restarts the preview at index 0 with the timer at 0 and takes the preview list of the
    /// currently selected box. On an empty list the old preview list and type stay in place.
    /// </summary>
    private void InitPreviewItem(GachaType gachaType)
    {
        _previewIndex = 0;
        _currentRemainTime = 0;

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(gachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }
        _currentPreviewItemList = gachaBoxList[_selectPageIndex].previewItemData;
        _lastPreviewItemType = gachaType;
    }

    /// <summary>
    /// Automatic cycling pauses while the character preview is shown or the item is dragged. When
    /// the countdown passes zero the index moves on and wraps; with three items, index 2 goes to 0.
    /// The timer is then set to a full interval again.
    /// </summary>
    private void UpdatePreviewItem()
    {
        if (_showPreview)
        {
            return;
        }

        if (_isDraggingPreview)
        {
            return;
        }

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(_lastGachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }
        _currentRemainTime -= Time.deltaTime;

        if (_currentRemainTime < 0)
        {
            _previewIndex++;
            if (_previewIndex >= _currentPreviewItemList.Count)
            {
                _previewIndex = 0;
            }
            CreatePreviewItem(_currentPreviewItemList[_previewIndex]);
            _currentRemainTime = _defaultChangeTime;
        }
    }

    /// <summary>
    /// Replaces the floating preview with the given reward. Equip and avatar rewards fill the name
    /// label and option panels from their tables; an unknown reward or a missing table leaves the
    /// path empty and returns before the pickup icon is updated.
    /// </summary>
    private void CreatePreviewItem(RandomBoxItemData randomBoxItemData)
    {
        int itemId = randomBoxItemData.RewardID;
        PandoraChestRewardType itemType = randomBoxItemData.RewardType;

        if (_currentPreviewItem != null)
        {
            Destroy(_currentPreviewItem);
        }

        string prefabPath = string.Empty;
        if (itemType == PandoraChestRewardType.EquipItem)
        {
            EquipBaseTable table = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(itemId);
            if(table != null)
            {
                prefabPath = table.itemUiPrefabPath;
                string[] strData = TableManager.instance.GetTable<String2Table>().GetItemStringData(table.nameStringId);
                nameLabel.SetTextTag(table.nameStringId + "(name)", strData[0]);

                optionObject.SetActive(table.legendaryOptionId != 0);
                setOptionObject.SetActive(false);
                avatarFixOptionObject.SetActive(false);
                if (table.legendaryOptionId != 0)
                {
                    optionLabel.SetTextTag("multiple combined: legendaryOption", StaticFunction.GetLegendaryOptionGroupString(table.legendaryOptionId));
                }
            }
        }
        else if (itemType == PandoraChestRewardType.AvatarItem)
        {
            AvatarTable table = TableManager.instance.GetTable<ItemTableList>().GetAvatar(itemId);
            if (table != null)
            {
                prefabPath = table.itemUiPrefabPath;
                string[] strData = TableManager.instance.GetTable<String2Table>().GetItemStringData(table.nameStringId);
                nameLabel.SetTextTag(table.nameStringId + "(name)", strData[0]);

                optionObject.SetActive(false);
                setOptionObject.SetActive(false);
                avatarFixOptionObject.SetActive(true);
                
                // All option labels are hidden first so that no text remains from an earlier
                // avatar. The loop below then fills the fix labels one after another and skips
                // zero ids, so fixed ids (0, 12, 34) use labels 0 and 1.
                for (int i = 0; i < setOptionLabel.Length; i++)
                {
                    setOptionLabel[i].gameObject.SetActive(false);
                }
                for (int i = 0; i < setOptionSetLabel.Length; i++)
                {
                    setOptionSetLabel[i].gameObject.SetActive(false);
                }
                for (int i = 0; i < fixOptionLabel.Length; i++)
                {
                    fixOptionLabel[i].gameObject.SetActive(false);
                }

                int labelIndex = 0;
                for (int i = 0; i < 3; i++) 
                {
                    int id = 0;
                    switch (i)
                    {
                        case 0: id = table.fixedOptionID1; break;
                        case 1: id = table.fixedOptionID2; break;
                        case 2: id = table.fixedOptionID3; break;
                    }
                    if (id == 0)
                    {
                        continue;
                    }
                    fixOptionLabel[labelIndex].SetTextTag("multiple combined: fixOption", GetAvatarTableOption(id));
                    fixOptionLabel[labelIndex].gameObject.SetActive(true);
                    labelIndex++;
                }
            }
        }

        if (string.IsNullOrEmpty(prefabPath))
        {
            return;
        }

        // From bundles the item arrives later. The callback destroys whatever preview exists when
        // it completes, so when loads overlap the last one to finish stays on screen. Resource
        // loading instantiates at once at the equip anchor.
        if (GameManager.instance.useBundleEquip)
        {
            ABDownloader.LoadAssetCompleteListener<GameObject> onCompleteHandler = (GameObject obj) =>
            {
                if (_currentPreviewItem != null)
                {
                    Destroy(_currentPreviewItem);
                }

                _currentPreviewItem = Instantiate(obj, _equipTransform.position, Quaternion.identity) as GameObject;
                OnCreatePreviewItem();
            };
            // Shared Bundle 참조오류 현상으로 AB 로딩, 무기 착용 연출 로드도 Shared로 옮김
            ABDownloader.Instance.LoadAssetAsync<GameObject>(prefabPath, onCompleteHandler);
            WindowManager.instance.usedCharacterBundle = true;
        }
        else
        {
            var resObj = jRes.LoadData<GameObject>(prefabPath);
            _currentPreviewItem = Instantiate(resObj, _equipTransform.position, Quaternion.identity) as GameObject;
            OnCreatePreviewItem();
        }

        // Shows the pickup badge named after the reward's pickup type, as icon_ followed by the
        // enum name, and hides it when the type is none.
        if (_pickupSprite != null)
        {
            if (randomBoxItemData.pickUpType != PickUpType.none)
            {
                _pickupSprite.spriteName = string.Format("icon_{0}", randomBoxItemData.pickUpType.ToString());
                _pickupSprite.gameObject.SetActive(true);
            }
            else
            {
                _pickupSprite.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds the text of an avatar fixed option. Integer stats show the raw min and max; float
    /// stats are parsed invariantly and shown as percentages with one decimal, so 0.05 and 0.1
    /// become 5.0～10.0. The range is placed into the localized name template as {0}, and a missing
    /// option gives an empty string.
    /// </summary>
    private string GetAvatarTableOption(int optionID)
    {
        ItemOptionTable optionTable = TableManager.instance.GetTable<ItemTableList>().GetItemOption(optionID);
        if (optionTable == null)
        {
            return string.Empty;
        }

        string optionValue = string.Empty;
        if (optionTable.optionAsIntStatType != IntStatType.None)
        {
            optionValue = string.Format("{0}～{1}", optionTable.minValue, optionTable.maxValue);
        }
        else if (optionTable.optionAsFloatStatType != FloatStatType.None)
        {
            optionValue = string.Format("{0:0.0}～{1:0.0}", float.Parse(optionTable.minValue, System.Globalization.CultureInfo.InvariantCulture) * 100, float.Parse(optionTable.maxValue, System.Globalization.CultureInfo.InvariantCulture) * 100);
        }

        string optionString = TableManager.instance.GetStringData(optionTable.optionNameId);
        return string.Format(optionString, optionValue);
    }

    /// <summary>
    /// Sets the rotator's speed and starting angle, then poses the model by sampling the first
    /// animation clip at time 0 and disabling it again, so the item shows that clip's first frame
    /// without playing it. The break stops after one clip.
    /// </summary>
    private void OnCreatePreviewItem()
    {
        if (_currentPreviewItem != null)
        {
            ItemUiRotator itemUiRotator = _currentPreviewItem.GetComponent<ItemUiRotator>();
            if (itemUiRotator != null)
            {
                itemUiRotator.degreePerSecond = 51.42857f;
                itemUiRotator.startRotation = 180.0f;
            }

            Animation generalAni = _currentPreviewItem.GetComponentInChildren<Animation>();
            if (generalAni != null)
            {
                foreach (AnimationState state in generalAni)
                {
                    generalAni[state.clip.name].time = 0.0f;
                    generalAni[state.clip.name].enabled = true;
                    generalAni[state.clip.name].layer = 0;
                    generalAni[state.clip.name].weight = 1.0f;
                    generalAni.Sample();
                    generalAni[state.clip.name].enabled = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Steps the preview backwards and wraps to the last item, so with four items index 0 goes to
    /// 3. Manual steps restart the automatic countdown.
    /// </summary>
    public void OnClickLeftArrow()
    {
        if (_currentPreviewItemList == null)
        {
            return;
        }
        _previewIndex--;
        if (_previewIndex < 0)
        {
            _previewIndex = _currentPreviewItemList.Count - 1;
        }
        CreatePreviewItem(_currentPreviewItemList[_previewIndex]);
        _currentRemainTime = _defaultChangeTime;
    }

    public void OnClickRightArrow()
    {
        if (_currentPreviewItemList == null)
        {
            return;
        }
        _previewIndex++;
        if (_previewIndex >= _currentPreviewItemList.Count)
        {
            _previewIndex = 0;
        }
        CreatePreviewItem(_currentPreviewItemList[_previewIndex]);
        _currentRemainTime = _defaultChangeTime;
    }

    /// <summary>
    /// Toggles the character preview: the first press dresses and shows the character, the next
    /// restores it.
    /// </summary>
    public void OnClickEquipShow()
    {
        if(_showPreview)
        {
            HideSelectedCharacter();
        }
        else
        {
            EquipPreview();
        }
    }

    #region Buttons

    /// <summary>
    /// Opens the odds list for the selected box unless a purchase is in progress. The bounds check
    /// keeps a stale index from reading past a shorter list.
    /// </summary>
    public void OnGachaBoxInfo()
    {
        if (_isActiveGachaPopup)
        {
            return;
        }

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(_lastGachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }

        if (gachaBoxList.Count <= _selectPageIndex)
            return;

        _popGachaList.SetRatioLabel(gachaBoxList[_selectPageIndex]);
        _popGachaList.SetListView(gachaBoxList[_selectPageIndex].randomBoxItemData);
    }

    /// <summary>
    /// Selects the pressed box first, which also rebuilds its preview, then records its current
    /// one-draw discount state. OnPlayGacha compares that state with its own fresh GetPrice result.
    /// </summary>
    public void OnGacha1(GachaBoxData data, int index)
    {
        SelectGridItem(data, index);

        GetPrice(data, _lastGachaType, PriceType.One, out _currentDiscount_1);

        OnPlayGacha(_lastGachaType, PriceType.One);
    }

    public void OnGacha10(GachaBoxData data, int index)
    {
        SelectGridItem(data, index);

        GetPrice(data, _lastGachaType, PriceType.Ten, out _currentDiscount_10);

        OnPlayGacha(_lastGachaType, PriceType.Ten);
    }

    public void OnGachaTicket()
    {
        // 티켓으로 결제 제거
    }

    /// <summary>
    /// Returns the diamond price for the chosen mode and reports whether a discount applies. A
    /// discount needs both dates set, the server time strictly between them, and fewer discounted
    /// draws used than allowed; for example an allowance of 3 with 2 used is discounted, with 3
    /// used it is not. With no usage record any positive allowance counts.
    /// </summary>
    private int GetPrice(GachaBoxData gachaBoxData, GachaType gachaType, PriceType priceType, out bool isDiscount)
    {
        int price = 0;
        isDiscount = false;

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(gachaType);
        if(gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return 0;
        }

        if (gachaBoxData == null)
        {
            return 0;
        }

        bool enableDiscount1EA = false;
        bool enableDiscount10EA = false;

        if (!string.IsNullOrEmpty(gachaBoxData.discountStartDate) && !string.IsNullOrEmpty(gachaBoxData.discountEndDate))
        {
            DateTime currentTime = TimerManager.instance.GetServerTime();
            DateTime startTime = DateTime.Parse(gachaBoxData.discountStartDate);
            DateTime endTime = DateTime.Parse(gachaBoxData.discountEndDate);
            if (startTime.Ticks < currentTime.Ticks && currentTime.Ticks < endTime.Ticks)
            {
                GachaCount discountCount = GameManager.instance.playerData.GetDiscountGachaCount(gachaBoxData.gachaID);
                if (discountCount != null)
                {
                    if (gachaBoxData.discountCount1EA > discountCount.Gacha1EA)
                    {
                        enableDiscount1EA = true;
                    }
                    if (gachaBoxData.discountCount10EA > discountCount.Gacha10EA)
                    {
                        enableDiscount10EA = true;
                    }
                }
                else
                {
                    enableDiscount1EA = gachaBoxData.discountCount1EA > 0;
                    enableDiscount10EA = gachaBoxData.discountCount10EA > 0;
                }
            }
        }

        switch (priceType)
        {
            case PriceType.One:
                if (enableDiscount1EA)
                {
                    price = gachaBoxData.discountDiaPrice1EA;
                    isDiscount = true;
                }
                else
                {
                    price = gachaBoxData.diaPrice1EA;
                }
                break;
            case PriceType.Ten:
                if (enableDiscount10EA)
                {
                    price = gachaBoxData.discountDiaPrice10EA;
                    isDiscount = true;
                }
                else
                {
                    price = gachaBoxData.diaPrice10EA;
                }
                break;
            case PriceType.Ticket:
                price = 1; // 티켓은 1개 소모
                break;
        }

        return price;
    }

    /// <summary>
    /// The box is within its sale period only when the server time lies strictly between the parsed
    /// start and end dates. The parameterless overload checks the current selection.
    /// </summary>
    private bool CheckTime(GachaType type, int index)
    {
        List<GachaBoxData> gachaBoxList = GetGachaBoxList(type);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return false;
        }

        DateTime currentTime = TimerManager.instance.GetServerTime();
        DateTime startTime = DateTime.Parse(gachaBoxList[index].startDate);
        DateTime endTime = DateTime.Parse(gachaBoxList[index].endDate);

        return startTime.Ticks < currentTime.Ticks && currentTime.Ticks < endTime.Ticks;
    }

    private bool CheckTime()
    {
        return CheckTime(_lastGachaType, _selectPageIndex);
    }

    private void UpdateExpirationGachaItem()
    {
        for(int i = 0; i < 4; i++)
        {
            List<GachaBoxData> gachaBoxList = GetGachaBoxList((GachaType)i);
            if (gachaBoxList == null)
            {
                continue;
            }

            for (int j = 0; j < gachaBoxList.Count; j++)
            {
                if (!CheckTime((GachaType)i, j))
                {
                    gachaBoxList.Remove(gachaBoxList[_selectPageIndex]);
                }
            }
        }
    }

    /// <summary>
    /// Purchase entry point. Each check that fails shows a message, clears the busy flag it may
    /// have set, and returns, so the player has to press again. Only the confirmed Yes path sends a
    /// request, and the busy flag then stays set until a receive handler clears it.
    /// </summary>
    private void OnPlayGacha(GachaType gachaType, PriceType priceType)
    {
        if (_isActiveGachaPopup)
        {
            return;
        }

        if (_popGachaList.gameObject.activeSelf == true)
        {
            return;
        }

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(gachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }
        GachaBoxData gachaBoxData = gachaBoxList[_selectPageIndex];

        // Remembered so Retry can repeat the same purchase.
        _lastGachaType = gachaType;
        _lastPriceType = priceType;

        bool isDiscount = false;

        string message = string.Empty;
        int itemId = 0;
        int price = GetPrice(gachaBoxData, gachaType, priceType, out isDiscount);

        // A discount that started or ended since the labels were drawn aborts the purchase. When
        // one started, only the selected box's labels are redrawn; when one ended, the data is
        // reloaded and the grid goes back to the first box. The recorded flag is cleared in both
        // cases.
        if (priceType == PriceType.One)
        {
            if (_currentDiscount_1 != isDiscount)
            {
                if (isDiscount)
                {
                    PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_WindowGacha_DiscountStart"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
                    UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));
                }
                else
                {
                    PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_WindowGacha_DiscountEnd"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
                    UpdateGachaDataList();
                    _selectPageIndex = 0;
                    RefreshGachaInfo();
                }
                _currentDiscount_1 = false;
                return;
            }
        }
        else if (priceType == PriceType.Ten && _currentDiscount_10 != isDiscount)
        {
            if (isDiscount)
            {
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_WindowGacha_DiscountStart"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
                UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));
            }
            else
            {
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_WindowGacha_DiscountEnd"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
                UpdateGachaDataList();
                _selectPageIndex = 0;
                RefreshGachaInfo();
            }
            _currentDiscount_10 = false;
            return;
        }

        // Redraws the selected box's prices, then marks the purchase as in progress so a second
        // press is ignored.
        UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));
        _isActiveGachaPopup = true;
        _gachaCount = 0;

        // The item id depends only on the box type and is used only to look up the player's ticket
        // count in the ticket branch below.
        switch (gachaBoxData.gachaType)
        {
            case GachaType.Weapon:
                itemId = 11002;
                break;
            case GachaType.Armor:
                itemId = 11003;
                break;
            case GachaType.PandoraChest:
                itemId = 11004;
                break;
        }

        switch (priceType)
        {
            case PriceType.One:
                _gachaCount = 1;
                break;
            case PriceType.Ten:
                _gachaCount = 10;
                break;
            case PriceType.Ticket:
                break;
        }

        // Price and cash are formatted with thousands separators (N0), so 1500 shows as 1,500 in
        // an English culture. Ticket templates take only the price, and cash templates take the
        // price and the current cash.
        if (priceType == PriceType.Ticket)
        {
            switch (gachaBoxData.gachaType)
            {
                case GachaType.Weapon:
                    message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_TicketWeapon"), price.ToString("N0"));
                    break;
                case GachaType.Armor:
                    message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_TicketArmor"), price.ToString("N0"));
                    break;
                case GachaType.PandoraChest:
                    message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_TicketPandora"), price.ToString("N0"));
                    break;
            }
        }
        else
        {
            string cash = GameManager.instance.playerData.cash.ToString("N0");
            switch (gachaBoxData.gachaType)
            {
                case GachaType.Weapon:
                    message = string.Format(TableManager.instance.GetStringData(priceType == PriceType.Ten ? "GameUI_Popup_YesNo_Gacha_CashWeapon_10" : "GameUI_Popup_YesNo_Gacha_CashWeapon"), price.ToString("N0"), cash);
                    break;
                case GachaType.Armor:
                    message = string.Format(TableManager.instance.GetStringData(priceType == PriceType.Ten ? "GameUI_Popup_YesNo_Gacha_CashArmor_10" : "GameUI_Popup_YesNo_Gacha_CashArmor"), price.ToString("N0"), cash);
                    break;
                case GachaType.PandoraChest:
                    message = string.Format(TableManager.instance.GetStringData(priceType == PriceType.Ten ? "GameUI_Popup_YesNo_Gacha_CashPandora_10" : "GameUI_Popup_YesNo_Gacha_CashPandora"), price.ToString("N0"), cash);
                    break;
            }
        }

        // Pandora boxes check inventory with ItemType.All and 2, while the others check equip
        // space. Either failure clears the busy flag and stops.
        if (gachaBoxData.gachaType == GachaType.PandoraChest)
        {
            if (!StaticFunction.CheckInventoryRemain(ItemType.All, 2))
            {
                _isActiveGachaPopup = false;
                return;
            }
        } else {
            if (!StaticFunction.CheckInventoryRemain(ItemType.Equip))
            {
                _isActiveGachaPopup = false;
                return;
            }
        }

        if (priceType == PriceType.Ticket)
        {
            ItemData data = GameManager.instance.playerData.GetEtcItemData(itemId);
            if (data == null || data.itemCount == 0)
            {
                string message2 = string.Empty;
                switch (gachaBoxData.gachaType)
                {
                    case GachaType.Weapon:
                        message2 = "GameUI_Popup_Toast_NotEnoughWeaponTicket";
                        break;
                    case GachaType.Armor:
                        message2 = "GameUI_Popup_Toast_NotEnoughArmorTicket";
                        break;
                    case GachaType.PandoraChest:
                        message2 = "GameUI_Popup_Toast_NotEnoughPandoraTicket";
                        break;
                }
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData(message2));
                _isActiveGachaPopup = false;
                return;
            }
        }
        else
        {
            // With too few diamonds the player is offered the diamond shop. Both answers clear the
            // busy flag, and Yes then opens the shop.
            if (price > GameManager.instance.playerData.cash)
            {
                PopupManager.instance.ShowTwobuttonPopup(
                    TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_Gacha_BuyDia"),
                    TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
                    () =>
                    {
                        _isActiveGachaPopup = false;
                        ShowDiaShopPopup();
                    },
                    TableManager.instance.GetStringData("GameUI_Common_No"),
                    () =>
                    {
                        _isActiveGachaPopup = false;
                    }
                );
                return;
            }
        }

        // The sale period is checked before the confirmation appears; an expired box reloads the
        // data and sends the grid back to its first box.
        bool bCheckTime = CheckTime();
        if (!bCheckTime)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotPeriodOfUse");

            UpdateGachaDataList();
            _selectPageIndex = 0;
            RefreshGachaInfo();
            _isActiveGachaPopup = false;
            return;
        }
        // The selection is captured here so the confirm callback can tell whether the tab or box
        // changed while the popup was open, and can refuse such a purchase.
        GachaType beforeGachaType = _lastGachaType;
        int beforeSelectPageIndex = _selectPageIndex;
        PopupManager.instance.ShowTwobuttonPopup(
            message,
            TableManager.instance.GetStringData("GameUI_Common_Yes"),
            () =>
            {
                if (beforeGachaType != _lastGachaType || beforeSelectPageIndex != _selectPageIndex)
                {
                    Overlay.instance.ActivateToastMessageLocalized("GameUI_Buy_ErrorMsg");
                    _isActiveGachaPopup = false;
                    return;
                }

                // The period and the discount are checked again at confirmation, because time
                // passes while the popup is open and the price shown may no longer hold.
                bool bNotChanged = CheckTime();
                if (!bNotChanged)
                {
                    Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotPeriodOfUse");
                    gachaBoxList.Remove(gachaBoxList[_selectPageIndex]);
                    UpdateGachaDataList();
                    _selectPageIndex = 0;
                    RefreshGachaInfo();
                    _isActiveGachaPopup = false;
                    return;
                }

                bool isDiscount2;
                int price2 = GetPrice(gachaBoxData, gachaType, priceType, out isDiscount2);
                if (isDiscount != isDiscount2)
                {
                    PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_WindowGacha_DiscountEnd"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
                    UpdateGachaDataList();
                    RefreshGachaInfo();
                    _isActiveGachaPopup = false;
                    return;
                }

                if (gachaBoxData.gachaType == GachaType.PandoraChest)
                {
                    // The box is read again at the current index, its table name is stored for
                    // analytics, and the request goes out with the draw count. Pandora boxes use
                    // OnRecvPandora because their response also carries etc items.
                    gachaBoxData = gachaBoxList[_selectPageIndex];
                    int gachaId = gachaBoxData.gachaID;
                    _metapsGachaTable = gachaBoxData.gachaTable;

                    MetaNetworkManager.SendCashGacha(OnRecvPandora, gachaId, _gachaCount);
                }
                else
                {
                    gachaBoxData = gachaBoxList[_selectPageIndex];
                    int gachaId = gachaBoxData.gachaID;
                    _metapsGachaTable = gachaBoxData.gachaTable;

                    MetaNetworkManager.SendCashGacha(OnRecvGacha, gachaId, _gachaCount);
                }
            },
            TableManager.instance.GetStringData("GameUI_Common_No"),
            () =>
            {
                _isActiveGachaPopup = false;
            }
        );
    }

    /// <summary>
    /// Ends any directing and restores the shop scene, then opens the diamond purchase popup of the
    /// cash shop window.
    /// </summary>
    private void ShowDiaShopPopup()
    {
        FinishCardDirecting(null);

        var window = WindowManager.instance.GetWindow<WindowCashShop>();
        window.ShowDiaPopup();
    }
    #endregion

    /// <summary>
    /// Applies a weapon or armor gacha response. The analytics value puts the zero-padded draw
    /// count before the table name, for example 01_ or 10_ followed by the table. New equipment and
    /// avatars go into player data and are marked new, the old gacha count list is cleared and
    /// replaced, missions and achievements advance, and then the directing starts.
    /// </summary>
    private void OnRecvGacha(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        var packet = req as PktCashGacha;
        string gachaID = string.Format("{0:00}" ,_gachaCount);
        gachaID = gachaID + "_" + _metapsGachaTable;
        MetapsAnalyticsScript.TrackEvent("GachaEvent", gachaID);

        var inventroy = packet.response.EquipmentData;
        for (int i = 0; i < inventroy.Count; ++i)
        {
            GameManager.instance.playerData.AddEquipData(inventroy[i]);
            NavigatorManager.Instance.AddNewEquipItem(inventroy[i].guid);
        }

        var avatarList = packet.response.AvatarData;
        for (int i = 0; i < avatarList.Count; ++i)
        {
            GameManager.instance.playerData.AddAvatarData(avatarList[i]);
            NavigatorManager.Instance.AddNewAvatarItem(avatarList[i].guid);
        }

        var randomBoxInfo = packet.response.RandomBoxInfo;
        GameManager.instance.playerData.SetRandomBoxInfo(randomBoxInfo);

        if (GameManager.instance.playerData.gachaCount != null)
        {
            GameManager.instance.playerData.gachaCount.Clear();
        }
        GameManager.instance.playerData.gachaCount = packet.response.GachaCount;

        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Equipment_Get, inventroy.Count);
        // Ticket purchases count as one use; cash purchases count each draw, so a 10x adds 10.
        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Gacha_Use, _lastPriceType != PriceType.Ticket ? _gachaCount : 1);

        GameManager.instance.playerData.UpdateAchievementData(packet.response);

        if (VillageHud.instance != null) VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();

        // A directing still running is finished first so its objects and lighting do not mix with
        // the new one.
        if (UIHelper.instance.isPlayingDirecting)
            FinishCardDirecting(null);

        // Equipment results take priority for the directing; avatars are shown only when no
        // equipment came back, and with neither no directing starts.
        if (0 < inventroy.Count)
        {
            StartCoroutine(PlayCardDirectingAsync(inventroy));
        }
        else if (0 < avatarList.Count)
        {
            StartCoroutine(PlayCardDirectingAsync(avatarList));
        }

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        _isActiveGachaPopup = false;

        UpdateNavigatorIcon();
    }

    /// <summary>
    /// Applies a Pandora response. Besides equipment and avatars it also adds etc items and redraws
    /// the selected box's prices at once, because discount usage may have changed. The directing
    /// always receives the whole response.
    /// </summary>
    private void OnRecvPandora(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        var packet = req as PktCashGacha;
        string gachaID = string.Format("{0:00}", _gachaCount);
        gachaID = gachaID + "_" + _metapsGachaTable;
        MetapsAnalyticsScript.TrackEvent("GachaEvent", gachaID);

        var inventroy = packet.response.EquipmentData;
        for (int i = 0; i < inventroy.Count; ++i)
        {
            GameManager.instance.playerData.AddEquipData(inventroy[i]);
            NavigatorManager.Instance.AddNewEquipItem(inventroy[i].guid);
        }

        var avatarList = packet.response.AvatarData;
        for (int i = 0; i < avatarList.Count; ++i)
        {
            GameManager.instance.playerData.AddAvatarData(avatarList[i]);
            NavigatorManager.Instance.AddNewAvatarItem(avatarList[i].guid);
        }

        var itemList = packet.response.ItemData;
        for (int i = 0; i < itemList.Count; ++i)
        {
            GameManager.instance.playerData.AddEtcItemData(new ItemData(itemList[i]));
            NavigatorManager.Instance.AddNewEtcItem(itemList[i].ItemID);
        }

        UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));

        if (GameManager.instance.playerData.gachaCount != null)
        {
            GameManager.instance.playerData.gachaCount.Clear();
        }
        GameManager.instance.playerData.gachaCount = packet.response.GachaCount;

        GameManager.instance.playerData.UpdatePlayerDailyMissionDataOfType(DailyMissionType.Gacha_PandoraBox, _lastPriceType != PriceType.Ticket ? _gachaCount : 1);
        GameManager.instance.playerData.UpdateAchievementData(packet.response);

        if (VillageHud.instance != null) VillageHud.instance.RefreshNewItemCountOnButton_DailyMission();

        if (UIHelper.instance.isPlayingDirecting)
            FinishCardDirecting(null);

        StartCoroutine(PlayCardDirectingAsync(packet.response));

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        _isActiveGachaPopup = false;
        UpdateNavigatorIcon();
    }

    /// <summary>
    /// Waits for any running unload to finish, loads the directing prefabs if needed, and only then
    /// plays, since PlayCardDirecting instantiates those prefabs directly.
    /// </summary>
    IEnumerator PlayCardDirectingAsync(List<EquipData> equipDatas)
    {
        if (_bUnloadingDirecting)
            yield return new WaitWhile(() => _bUnloadingDirecting);

        if (!_bLoadedDirecting)
            yield return LoadDirecting();

        PlayCardDirecting(equipDatas);
    }

    /// <summary>
    /// Sets the directing flag and music, creates a hidden equip card pre-filled with the first
    /// result, applies directing lighting, and passes the results to gachaResult. It then
    /// instantiates the directing prefab and shows it through directingTextureUi.
    /// </summary>
    private void PlayCardDirecting(List<EquipData> equipDatas)
    {
        UIHelper.instance.isPlayingDirecting = true;

        SoundManager.instance.PlayBGMGacha();

        if (equipDatas != null)
        {
            var _equipCardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
            if (_equipCardPrefab != null)
            {
                var obj = NGUITools.AddChild(directingTextureUi.gameObject, _equipCardPrefab);
                if (obj != null)
                {
                    var item = obj.GetComponent<UIEquipCard>();
                    if (item != null)
                    {
                        item.UpdateEquipData(equipDatas[0]);
                        _equipCard = item;
                    }

                    // item
                    item.ActivateItemUiRenderer(false);

                    obj.SetActive(false);
                }
            }
        }
        
        RenderSettings.ambientLight = new Color(0.7647058823529412f, 0.6745098039215686f, 0.6745098039215686f);
        RenderSettings.ambientIntensity = 0.5f;

        foreach (var light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            light.enabled = false;
        }

        previewLightObject.SetActive(false);

        gachaResult.Init(this, equipDatas);

        var obj2 = Instantiate(_newGachaCardDirectingPrefab, new Vector3(0, -100, 0), Quaternion.identity) as GameObject;
        if (obj2 != null)
        {
            var texture = obj2.GetComponent<DirectingTexture>();
            if (texture != null)
            {
                texture.SetTextureTo(directingTextureUi);
                Transform cameraTr = texture.GetComponentInChildren<Camera>().transform;
                var pos = cameraTr.localPosition;
                // The directing camera moves down as the UI root grows taller; at a height of 1080
                // it sits (1080 - 720) / 120 = 3 units below originY.
                pos.y = texture.originY - (RotationManager.Instance.uirootHeight - 720) / 120f;
                cameraTr.localPosition = pos;
            }

            gachaCardDirecting = obj2.GetComponent<GachaCardDirecting>();
            if (gachaCardDirecting != null)
            {
                gachaCardDirecting.Init(this);
            }
        }

        directingTextureUi.gameObject.SetActive(true);

        UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));
    }


    IEnumerator PlayCardDirectingAsync(List<AvatarData> avatarDatas)
    {
        if (_bUnloadingDirecting)
            yield return new WaitWhile(() => _bUnloadingDirecting);

        if (!_bLoadedDirecting)
            yield return LoadDirecting();

        PlayCardDirecting(avatarDatas);
    }

    /// <summary>
    /// Same sequence as the equipment overload, but it creates a hidden avatar card pre-filled with
    /// the first avatar result.
    /// </summary>
    private void PlayCardDirecting(List<AvatarData> avatarDatas)
    {
        UIHelper.instance.isPlayingDirecting = true;

        SoundManager.instance.PlayBGMGacha();

        if (avatarDatas != null)
        {
            var avatarCardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarCard");
            if (avatarCardPrefab != null)
            {
                var obj = NGUITools.AddChild(directingTextureUi.gameObject, avatarCardPrefab);
                if (obj != null)
                {
                    var item = obj.GetComponent<UIAvatarCard>();
                    if (item != null)
                    {
                        item.UpdateAvatarData(avatarDatas[0]);
                        _avatarCard = item;
                    }

                    // item
                    item.ActivateItemUiRenderer(false);

                    obj.SetActive(false);
                }
            }
        }
        
        RenderSettings.ambientLight = new Color(0.7647058823529412f, 0.6745098039215686f, 0.6745098039215686f);
        RenderSettings.ambientIntensity = 0.5f;

        foreach (var light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            light.enabled = false;
        }

        previewLightObject.SetActive(false);

        gachaResult.Init(this, avatarDatas);

        var obj2 = Instantiate(_newGachaCardDirectingPrefab, new Vector3(0, -100, 0), Quaternion.identity) as GameObject;
        if (obj2 != null)
        {
            var texture = obj2.GetComponent<DirectingTexture>();
            if (texture != null)
            {
                texture.SetTextureTo(directingTextureUi);
                Transform cameraTr = texture.GetComponentInChildren<Camera>().transform;
                var pos = cameraTr.localPosition;
                pos.y = texture.originY - (RotationManager.Instance.uirootHeight - 720) / 120f;
                cameraTr.localPosition = pos;
            }

            gachaCardDirecting = obj2.GetComponent<GachaCardDirecting>();
            if (gachaCardDirecting != null)
            {
                gachaCardDirecting.Init(this);
            }
        }

        directingTextureUi.gameObject.SetActive(true);

        UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));
    }

    IEnumerator PlayCardDirectingAsync(JsonPandoraBoxData PandoraBoxData)
    {
        if (_bUnloadingDirecting)
            yield return new WaitWhile(() => _bUnloadingDirecting);

        if (!_bLoadedDirecting)
            yield return LoadDirecting();

        PlayCardDirecting(PandoraBoxData);
    }

    /// <summary>
    /// Creates both an equip card and an avatar card, left empty because a Pandora result can
    /// contain either kind; OpenOneCardDirecting fills the matching one for each item. It uses the
    /// Pandora directing prefab instead of the card prefab.
    /// </summary>
    private void PlayCardDirecting(JsonPandoraBoxData PandoraBoxData)
    {
        UIHelper.instance.isPlayingDirecting = true;

        SoundManager.instance.PlayBGMGacha();

        if (PandoraBoxData != null)
        {
            var _equipCardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
            if (_equipCardPrefab != null)
            {
                var obj = NGUITools.AddChild(directingTextureUi.gameObject, _equipCardPrefab);
                if (obj != null)
                {
                    var item = obj.GetComponent<UIEquipCard>();
                    if (item != null)
                    {
                        _equipCard = item;
                    }

                    // item
                    item.ActivateItemUiRenderer(false);

                    obj.SetActive(false);
                }
            }
        }

        if (PandoraBoxData != null)
        {
            var avatarCardPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/AvatarCard");
            if (avatarCardPrefab != null)
            {
                var obj = NGUITools.AddChild(directingTextureUi.gameObject, avatarCardPrefab);
                if (obj != null)
                {
                    var item = obj.GetComponent<UIAvatarCard>();
                    if (item != null)
                    {
                        _avatarCard = item;
                    }

                    // item
                    item.ActivateItemUiRenderer(false);

                    obj.SetActive(false);
                }
            }
        }

        RenderSettings.ambientLight = new Color(0.7647058823529412f, 0.6745098039215686f, 0.6745098039215686f);
        RenderSettings.ambientIntensity = 0.5f;

        foreach (var light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            light.enabled = false;
        }

        previewLightObject.SetActive(false);

        gachaResult.Init(this, PandoraBoxData);

        var obj2 = Instantiate(_pandoraDirectingPrefab, new Vector3(0, -100, 0), Quaternion.identity) as GameObject;
        if (obj2 != null)
        {
            var texture = obj2.GetComponent<DirectingTexture>();
            if (texture != null)
            {
                texture.SetTextureTo(directingTextureUi);

                Transform cameraTr = texture.GetComponentInChildren<Camera>().transform;
                var pos = cameraTr.localPosition;
                pos.y = texture.originY - (RotationManager.Instance.uirootHeight - 720) / 120f;
                cameraTr.localPosition = pos;
            }

            gachaCardDirecting = obj2.GetComponent<GachaCardDirecting>();
            if (gachaCardDirecting != null)
            {
                gachaCardDirecting.Init(this);
            }
        }

        directingTextureUi.gameObject.SetActive(true);

        UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));
    }

    /// <summary>
    /// Fills the shared equip card with one result, shows it and plays the effect for the item's
    /// rank. Nothing happens when no equip card exists for this directing.
    /// </summary>
    public void OpenOneCardDirecting(EquipData equipData)
    {
        if(_equipCard != null)
        {
            _equipCard.UpdateEquipData(equipData);
            _equipCard.gameObject.SetActive(true);

            ShowCardEffect(equipData.equipBaseTable.equipRank);
        }
    }

    public void OpenOneCardDirecting(AvatarData avatarData)
    {
        if (_avatarCard != null)
        {
            _avatarCard.UpdateAvatarData(avatarData);
            _avatarCard.gameObject.SetActive(true);

            ShowCardEffect(avatarData.avatarTable.equipRank);
        }
    }

    /// <summary>
    /// Hides whichever cards exist and destroys the rank effect, leaving both cards ready for the
    /// next OpenOneCardDirecting.
    /// </summary>
    public void CloseOneCardDirecting()
    {
        if (_equipCard != null)
        {
            _equipCard.gameObject.SetActive(false);
        }
        if (_avatarCard != null)
        {
            _avatarCard.gameObject.SetActive(false);
        }

        if(_cardEffectObject != null)
        {
            Destroy(_cardEffectObject);
        }
    }

    public void ResetCardFront()
    {
        if(_equipCard != null)
        {
            _equipCard.ToFront();
        }
        if (_avatarCard != null)
        {
            _avatarCard.ToFront();
        }
    }

    /// <summary>
    /// Prefers the equip card when both exist, as in a Pandora directing, so effects are anchored
    /// to it.
    /// </summary>
    public Transform GetCardPrefabTransform()
    {
        if(_equipCard != null)
        {
            return _equipCard.transform;
        }
        else if(_avatarCard != null)
        {
            return _avatarCard.transform;
        }
        return null;
    }

    /// <summary>
    /// Places a rank effect over the visible card. gachaCardDirecting maps the rank to an index
    /// from 0 to 3 that chooses the effect prefab. The effect is parented beside this window and
    /// renders 20 depth steps above the card's first sprite. Any earlier effect is destroyed first,
    /// so at most one exists.
    /// </summary>
    private void ShowCardEffect(int rank)
    {
        Transform cardTransform = GetCardPrefabTransform();
        if (cardTransform == null)
        {
            return;
        }

        UISprite backSprite = cardTransform.GetComponentInChildren<UISprite>();
        if(backSprite == null)
        {
            return;
        }

        if(_cardEffectObject != null)
        {
            Destroy(_cardEffectObject);
        }

        int index = gachaCardDirecting.Rank2EffectIndex(rank);
        string effectPath = string.Empty;
        switch (index)
        {
            case 0:
                effectPath = "FX/FX_Prefab/UI/FX_Card_result_01";
                break;
            case 1:
                effectPath = "FX/FX_Prefab/UI/FX_Card_result_02";
                break;
            case 2:
                effectPath = "FX/FX_Prefab/UI/FX_Card_result_03";
                break;
            case 3:
                effectPath = "FX/FX_Prefab/UI/FX_Card_result_04";
                break;
        }

        GameObject resObj = jRes.LoadData_FX<GameObject>(effectPath);

        GameObject obj = Instantiate<GameObject>(resObj);
        obj.transform.parent = this.transform.parent;
        obj.transform.localPosition = Vector3.back;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;

        var effect = obj.AddComponent<UI_EffectRenderQueue>();
        effect.targetWidget = backSprite;
        effect.addDepth = 20;

        _cardEffectObject = obj;

        SetCardEffectScale();
    }

    /// <summary>
    /// Scales the effect's first child to the screen. In landscape the scale is 720 / height +
    /// 0.03, so 0.6967 at a height of 1080; in portrait it is 720 / width - 0.07, so 0.93 at a
    /// width of 720.
    /// </summary>
    private void SetCardEffectScale()
    {
        if(_cardEffectObject == null)
        {
            return;
        }

        float scale = 1;
        if (RotationManager.Instance.isLandscape)
        {
            scale = 720f / RotationManager.Instance.uirootHeight + 0.03f;
        }
        else
        {
            scale = 720f / RotationManager.Instance.uirootWidth - 0.07f;
        }

        _cardEffectObject.transform.GetChild(0).localScale = new Vector3(scale, scale, scale);
    }

    public List<GameObject> OpenTenCardDirecting(List<EquipData> equipDatas)
    {
        return null;
    }

    public void OpenEquipCard(EquipData equipData)
    {
        var window = WindowManager.instance.GetWindow<WindowEquipInfo>();
        window.Init(equipData);
        window.SetWindowActive(true);
    }

    /// <summary>
    /// Tears down a directing: shop lighting and the preview light come back, the render texture is
    /// cleared and hidden, and the cards, directing object and effect are destroyed. On low memory
    /// the prefabs are released through a coroutine on WindowManager, which keeps running if this
    /// window's GameObject is deactivated.
    /// </summary>
    public void FinishCardDirecting(List<EquipData> equipDatas)
    {
        RenderSettings.ambientLight = new Color(0.5647058823529412f, 0.4745098039215686f, 0.5450980392156862f);
        RenderSettings.ambientIntensity = 0.45f;

        foreach (var light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            light.enabled = false;
        }

        previewLightObject.SetActive(true);

        if (directingTextureUi != null)
        {
            directingTextureUi.mainTexture = null;
            directingTextureUi.gameObject.SetActive(false);
        }

        if (_equipCard != null)
        {
            Destroy(_equipCard.gameObject);
        }

        if (_avatarCard != null)
        {
            Destroy(_avatarCard.gameObject);
        }

        if (gachaCardDirecting != null)
        {
            Destroy(gachaCardDirecting.gameObject);
        }

        if(_cardEffectObject != null)
        {
            Destroy(_cardEffectObject);
        }

        SoundManager.instance.PlayBGMVillage(true);

        UIHelper.instance.isPlayingDirecting = false;

        bool bLowMemory = PlatformManager.Instance.GetLowMemoryLevel() > 0;
        if (bLowMemory)
        {
            WindowManager.instance.StartCoroutine(UnloadDirecting());
        }
    }
    #endregion



    #region characterPreview
    /// <summary>
    /// Dresses the owning character with the previewed reward and shows it in the scene. Rewards
    /// for all classes use the main character; otherwise a class value below 100 is turned into
    /// class * 100 + 1, so 3 becomes 301, before the lookup. A missing table or character stops
    /// without showing anything.
    /// </summary>
    private void EquipPreview()
    {
        if ((_currentPreviewItemList == null)
                || (_previewIndex >= _currentPreviewItemList.Count)
                || (_currentPreviewItemList[_previewIndex] == null))
        {
            return;
        }

        // preview 준비
        bool canPreview = false;

        if (_currentPreviewItemList[_previewIndex].RewardType == PandoraChestRewardType.AvatarItem)
        {
            AvatarTable table = TableManager.instance.GetTable<ItemTableList>().GetAvatar(_currentPreviewItemList[_previewIndex].RewardID);
            if (table == null)
            {
                return;
            }

            CharacterData characterData = null;
            if (table.equipClass == CharacterClassType.ALL_CLASS)
            {
                characterData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
            }
            else
            {
                CharacterClassType classType = table.equipClass;
                if ((int)classType < 100)
                {
                    classType = (CharacterClassType)((int)classType * 100 + 1);
                }
                characterData = GameManager.instance.playerData.GetCharacterDataByClassType(classType);
            }

            if (characterData == null)
            {
                return;
            }
            _characterData = characterData;

            // 복장 미리보기 확인용 임시 avatarData
            AvatarData tempAvatarData = new AvatarData(table.avatarID);
            // The temporary avatar has the fixed key -2 and stands in for the previewed part only
            // in the slot whose 1-based slot type matches, while every other slot keeps the worn
            // part. It is registered in player data so the body refresh can look it up by key.
            tempAvatarData.guid = (AvatarKeyType)"-2";
            
            AvatarItemSet tempPartsSet = new AvatarItemSet();
            AvatarItemSet selectPartsSet = characterData.GetSelectAvatarItemSet();

            for (int i = 0; i < selectPartsSet.partsList.Count; ++i)
            {
                if ((int)table.equipSlotType == i + 1)
                {
                    // 미리볼 것
                    tempPartsSet.partsList.Add(tempAvatarData.guid);
                }
                else
                {
                    // 착용 중인 것
                    tempPartsSet.partsList.Add(selectPartsSet.partsList[i]);
                }
            }

            GameManager.instance.playerData.AddAvatarData(tempAvatarData);

            // The slot's show flag is forced to 1 only during the refresh, and the hidden parts
            // are set only around it, so the previewed part is visible even if the player hides
            // that slot. The original flag and hair index are restored afterwards.
            AvatarShowFlagSet selectShowFlagSet = _characterData.GetSelectAvatarShowFlagSet();
            int orgValue = selectShowFlagSet.flagList[(int)table.equipSlotType - 1];
            selectShowFlagSet.flagList[(int)table.equipSlotType - 1] = 1;
            characterData.GetActorBody().SetTempHairIndex(tempAvatarData.avatarTable.hideOtherParts);
            characterData.GetActorBody().RefreshAvatarItemSet(tempPartsSet);
            characterData.GetActorBody().SetTempHairIndex(string.Empty);
            selectShowFlagSet.flagList[(int)table.equipSlotType - 1] = orgValue;

            GameManager.instance.playerData.SetAvatarData(tempAvatarData);

            canPreview = true;
        }
        else if (_currentPreviewItemList[_previewIndex].RewardType == PandoraChestRewardType.EquipItem)
        {
            EquipBaseTable tableEquip = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(_currentPreviewItemList[_previewIndex].RewardID);
            if (tableEquip == null)
            {
                return;
            }

            CharacterData characterData = null;
            if (tableEquip.equipClass == CharacterClassType.ALL_CLASS)
            {
                characterData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
            }
            else
            {
                CharacterClassType classType = tableEquip.equipClass;
                if ((int)classType < 100)
                {
                    classType = (CharacterClassType)((int)classType * 100 + 1);
                }
                characterData = GameManager.instance.playerData.GetCharacterDataByClassType(classType);
            }

            if (characterData == null)
            {
                return;
            }
            _characterData = characterData;

            // 현재 착용중 avatar 파츠 백업
            AvatarShowFlagSet selectShowFlagSet = _characterData.GetSelectAvatarShowFlagSet();
            List<int> orgValueList = new List<int>(selectShowFlagSet.flagList);

            // avatar는 숨기고 (가릴 수 있어서)
            for (int i = 0; i < selectShowFlagSet.flagList.Count; ++i)
            {
                selectShowFlagSet.flagList[i] = 0;
            }

            // 현재 착용중 이펙트 파츠를 지우고, 미리보기 이펙트로 교체
            characterData.GetActorBody().RefreshAvatarItemSet(characterData.GetSelectAvatarItemSet());
            characterData.GetActorBody().SetTempHairIndex(tableEquip.hideOtherParts);
            characterData.GetActorBody().EquipPartsChange(tableEquip.equipmentId);
            characterData.GetActorBody().SetTempHairIndex(string.Empty);

            // avatar ShowFlagSet 복구
            selectShowFlagSet.flagList = orgValueList;

            canPreview = true;
        }

        // Once a character is dressed, it is placed in the scene while the info panel and floating
        // item are hidden. HideSelectedCharacter undoes this.
        if (canPreview == true)
        {
            ShowCharacter();
            transform.Find("Window/LeftBox").gameObject.SetActive(false);

            _currentPreviewItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Borrows the player's ally actor: its transform, active state and NavMeshAgent are saved, the
    /// agent is disabled so it does not move the actor, and the actor is placed at the shop's
    /// character anchor in idle. Calling it again while shown does nothing.
    /// </summary>
    private void ShowCharacter()
    {
        if (_showPreview == true)
        {
            return;
        }

        var actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, _characterData.guid);
        if (actor != null)
        {
            _showPreview = true;
            _prevTransform = actor.transform;
            _prevActive = actor.actorController.gameObject.activeSelf;
            _prevPosition = actor.transform.position;
            _prevRotation = actor.transform.rotation;

            _prevNavMeshAgent = actor.actorController.navMeshAgent;
            _prevNavMeshAgent.enabled = false;

            var controllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (controllerActor != null)
            {
                _prevLookAt = controllerActor.transform.position;
            }
            
            actor.actorController.gameObject.SetActive(true);
            actor.transform.position = _characterTransform.position;
            actor.transform.rotation = _characterTransform.rotation;
            actor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f);

            _actorController = actor.actorController;
        }
    }

    /// <summary>
    /// Does nothing unless a preview is shown and the saved transform still exists. It rebuilds the
    /// character's real avatar and equipment sets, which undoes the preview changes, puts the actor
    /// back with its agent, camera look-at and active state, then brings back the panel and item
    /// and restarts the cycle timer.
    /// </summary>
    private void HideSelectedCharacter()
    {
        if (_showPreview == false || _prevTransform == false)
        {
            return;
        }

        AvatarItemSet avatarPartSet = _characterData.GetSelectAvatarItemSet();
        _characterData.GetActorBody().RefreshAvatarItemSet(avatarPartSet);
        _characterData.GetActorBody().RefreshEquipItemSet(_characterData.GetSelectEquipItemSet());

        PlayerActor cashedActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, _characterData.guid);
        if(cashedActor != null)
        {
            cashedActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f);
        }

        _prevTransform.position = _prevPosition;
        _prevTransform.rotation = _prevRotation;

        _prevNavMeshAgent.enabled = true;

        CameraController.camera3d.SetCharacterPreviewOff(_prevLookAt);
        _prevTransform.gameObject.SetActive(_prevActive);

        _showPreview = false;
        _prevTransform = null;
        _prevNavMeshAgent = null;

        transform.Find("Window/LeftBox").gameObject.SetActive(true);
        _currentPreviewItem.gameObject.SetActive(true);

        _currentRemainTime = _defaultChangeTime;
    }

    /// <summary>
    /// Turns the previewed character around its vertical axis by the horizontal drag in degrees.
    /// </summary>
    private void OnDragPreviewPlayer(GameObject go, Vector2 delta)
    {
        if (!_showPreview)
        {
            return;
        }

        if (_actorController != null)
        {
            _actorController.transform.Rotate(0, -delta.x, 0);
        }
    }

    /// <summary>
    /// Turns the floating item by the horizontal drag times _draggingPreivewSpeed. While dragging,
    /// the item's own rotator and the automatic cycle are paused through SetDraggingPreviewItem.
    /// </summary>
    private void OnDragPreviewItem(GameObject go, Vector2 delta)
    {
        SetDraggingPreviewItem(true);

        if (_currentPreviewItem != null)
        {
            Vector3 rot = _currentPreviewItem.transform.localEulerAngles;
            rot.y -= delta.x * _draggingPreivewSpeed;
            _currentPreviewItem.transform.localEulerAngles = rot;
        }
    }

    private void OnDragEndPreviewItem(GameObject go)
    {
        SetDraggingPreviewItem(false);
    }

    private void OnClickPreviewItem(GameObject go)
    {
    }

    private void SetDraggingPreviewItem(bool drag)
    {
        _isDraggingPreview = drag;

        if (_currentPreviewItem != null)
        {
            ItemUiRotator rotator = _currentPreviewItem.GetComponent<ItemUiRotator>();
            rotator.enabled = !drag;
        }
    }
    #endregion

    public void OnSkip()
    {
        if(gachaResult != null)
        {
            gachaResult.OnSkip();
        }
    }

    #region Retry Gacha

    /// <summary>
    /// Repeats the last purchase from the result screen. An expired box reloads the data, selects
    /// the first box and backs out of the result view; otherwise the full OnPlayGacha checks and
    /// confirmation run again.
    /// </summary>
    public void Retry()
    {
        List<GachaBoxData> gachaBoxList = GetGachaBoxList(_lastGachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotPeriodOfUse");
            return;
        }

        if (!CheckTime())
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_NotPeriodOfUse");

            UpdateGachaDataList();
            _selectPageIndex = 0;
            RefreshGachaInfo();
            gachaResult.OnBack();
            return;
        }

        OnPlayGacha(_lastGachaType, _lastPriceType);
    }

    #endregion
    #region deprecated
    public void beforeGachaPage()
    {
    }

    public void NextGachaPage()
    {
    }
    #endregion

    #region FineScroll

    /// <summary>
    /// Selects the box with the given gachaID in the last previewed tab, rebuilds its preview and
    /// prices, and registers its four buy buttons with WindowManager under fixed keys. The loop
    /// does not stop at a match, so with duplicate ids the last match is left selected.
    /// </summary>
    public void FineGachaID(int gachaID)
    {
        List<GachaBoxData> gachaBoxList = GetGachaBoxList(_lastPreviewItemType);
        if (gachaBoxList != null)
        {
            for (int i = 0; i < gachaBoxList.Count; ++i)
            {
                if (gachaBoxList[i].gachaID == gachaID)
                {
                    changed = true;

                    _selectPageIndex = i;

                    InitPreviewItem(_lastPreviewItemType);
                    ReCreatePreviewItem();

                    UpdatePriceLabel(_gachaImgGrid.GetChild(_selectPageIndex));

                    GameObject _targetGachaObj = _gachaImgGrid.GetChild(_selectPageIndex).gameObject;
                    WindowManager.instance.RegisterNewSceneUIObject(_targetGachaObj, "GACHA_BUTTON_1EA", "Button1EA");
                    WindowManager.instance.RegisterNewSceneUIObject(_targetGachaObj, "GACHA_BUTTON_10EA", "Button10EA");
                    WindowManager.instance.RegisterNewSceneUIObject(_targetGachaObj, "GACHA_BUTTON_1EA_EVENT", "Button1EA_Event");
                    WindowManager.instance.RegisterNewSceneUIObject(_targetGachaObj, "GACHA_BUTTON_10EA_EVENT", "Button10EA_Event");
                }
            }
        }
    }

    /// <summary>
    /// Draws the prices of every grid child from the box at the same index in the current tab's
    /// list.
    /// </summary>
    void UpdateGachaPage(bool centerOnImg = true)
    {
        GLog.Debug.Log("UpdateGachaPage()");

        List<GachaBoxData> gachaBoxList = GetGachaBoxList(_lastGachaType);
        if (gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < _gachaImgGrid.transform.childCount; ++i)
        {
            UpdatePriceLabel(_gachaImgGrid.GetChild(i), gachaBoxList[i]);
        }
    }

    /// <summary>
    /// Draws both price buttons of one grid child, for the given box or the selected one. It also
    /// overwrites the two discount flags, which then hold the state of the box drawn last. The
    /// normal and event buttons are toggled against each other.
    /// </summary>
    private void UpdatePriceLabel(Transform gachaBox, GachaBoxData _gachaBoxData = null)
    {
        List<GachaBoxData> gachaBoxList = GetGachaBoxList(_lastGachaType);
        if(gachaBoxList == null || gachaBoxList.Count == 0)
        {
            return;
        }

        GachaBoxData gachaBoxData = _gachaBoxData;

        if (gachaBoxData == null)
        {
            gachaBoxData = gachaBoxList[_selectPageIndex];
        }

        GachaCount discountCount = GameManager.instance.playerData.GetDiscountGachaCount(gachaBoxData.gachaID);
        int price1EA = gachaBoxData.diaPrice1EA;
        int discountPrice1EA = gachaBoxData.discountDiaPrice1EA;
        int cnt1EA = discountCount != null ? discountCount.Gacha1EA : 0;
        int maxCnt1EA = gachaBoxData.discountCount1EA;

        int price10EA = gachaBoxData.diaPrice10EA;
        int discountPrice10EA = gachaBoxData.discountDiaPrice10EA;
        int cnt10EAold = discountCount != null ? discountCount.Gacha10EA : 0;
        int maxCnt10EAold = gachaBoxData.discountCount10EA;

        bool isDiscount;
        GetPrice(gachaBoxData, _lastGachaType, PriceType.One, out isDiscount);
        _currentDiscount_1 = isDiscount;
        if (_currentDiscount_1)
        {
            // On the event button, Count keeps the full price and EventCount shows the discounted
            // one. A free offer reports the remaining and total discounted draws, for example max
            // 3 with 1 used gives 2 and 3.
            gachaBox.transform.Find("Button1EA_Event/Count").GetComponent<UILabel>().SetText(string.Format("x {0}", price1EA.ToString("N0")));
            gachaBox.transform.Find("Button1EA_Event/EventLabel/EventCount").GetComponent<UILabel>().SetText(discountPrice1EA.ToString("N0"));

            string eventText = string.Empty;
            if (gachaBoxData.discountDiaPrice1EA == 0)
            {
                eventText = string.Format(TableManager.instance.GetStringData("GameUI_WindowGacha_PriceFree"), maxCnt1EA - cnt1EA, maxCnt1EA);
            }
            else
            {
                // The percent is the discounted price as a share of the full price, truncated: 200
                // of 300 gives 66.
                int percent = (int)(((float)discountPrice1EA / (float)price1EA) * 100f);
                eventText = string.Format(TableManager.instance.GetStringData("GameUI_WindowGacha_Discount"), percent, maxCnt1EA - cnt1EA, maxCnt1EA);
            }
            gachaBox.transform.Find("Button1EA_Event/EventLabel/EventLabel").GetComponent<UILabel>().SetText(eventText);
        }
        else
        {
            gachaBox.transform.Find("Button1EA/Count").GetComponent<UILabel>().SetText(string.Format("x {0}", price1EA.ToString("N0")));
        }
        gachaBox.transform.Find("Button1EA").gameObject.SetActive(!_currentDiscount_1);
        gachaBox.transform.Find("Button1EA_Event").gameObject.SetActive(_currentDiscount_1);

        GetPrice(gachaBoxData, _lastGachaType, PriceType.Ten, out isDiscount);
        _currentDiscount_10 = isDiscount;
        if (_currentDiscount_10)
        {
            gachaBox.transform.Find("Button10EA_Event/Count").GetComponent<UILabel>().SetText(string.Format("x {0}", price10EA.ToString("N0")));
            gachaBox.transform.Find("Button10EA_Event/EventLabel/EventCount").GetComponent<UILabel>().SetText(discountPrice10EA.ToString("N0"));

            string eventText = string.Empty;
            if (gachaBoxData.discountDiaPrice10EA == 0)
            {
                eventText = string.Format(TableManager.instance.GetStringData("GameUI_WindowGacha_PriceFree"), maxCnt10EAold - cnt10EAold, maxCnt10EAold);
            }
            else
            {
                int percent = (int)(((float)discountPrice10EA / (float)price10EA) * 100f);
                eventText = string.Format(TableManager.instance.GetStringData("GameUI_WindowGacha_Discount"), percent, maxCnt10EAold - cnt10EAold, maxCnt10EAold);
            }
            gachaBox.transform.Find("Button10EA_Event/EventLabel/EventLabel").GetComponent<UILabel>().SetText(eventText);
        }
        else
        {
            gachaBox.transform.Find("Button10EA/Count").GetComponent<UILabel>().SetText(string.Format("x {0}", price10EA.ToString("N0")));
        }
        gachaBox.transform.Find("Button10EA").gameObject.SetActive(!_currentDiscount_10);
        gachaBox.transform.Find("Button10EA_Event").gameObject.SetActive(_currentDiscount_10);
    }

    public void GachaImgCenterOn()
    {
    }
    #endregion

    /// <summary>
    /// Drops any character preview and shows the first reward of the current preview list, with a
    /// full interval before the automatic cycle moves on.
    /// </summary>
    private void ReCreatePreviewItem()
    {
        if (_showPreview)
        {
            HideSelectedCharacter();
        }
        _previewIndex = 0;
        CreatePreviewItem(_currentPreviewItemList[_previewIndex]);
        _currentRemainTime = _defaultChangeTime;
    }

    /// <summary>
    /// Refreshes the free gacha marks on the four tab buttons, and on the main menu when that
    /// window is on the stack.
    /// </summary>
    public void UpdateNavigatorIcon()
    {
        NavigatorManager.Instance.UpdateNavigatorObj(
            NavigatorManager.NAVIGATOR_TYPE.FREE_GACHAR,
            NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
            _buttonAllGacharObj, GachaType.All);
        
            NavigatorManager.Instance.UpdateNavigatorObj(
            NavigatorManager.NAVIGATOR_TYPE.FREE_GACHAR,
            NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
            _buttonWeaponGacharObj, GachaType.Weapon);

            NavigatorManager.Instance.UpdateNavigatorObj(
            NavigatorManager.NAVIGATOR_TYPE.FREE_GACHAR,
            NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
            _buttonArmorGacharObj, GachaType.Armor);

            NavigatorManager.Instance.UpdateNavigatorObj(
            NavigatorManager.NAVIGATOR_TYPE.FREE_GACHAR,
            NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK,
            _buttonPandoraGacharObj, GachaType.PandoraChest);

        MainMenuButtonGroup mainMenu = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
        if (mainMenu != null)
        {
            mainMenu.UpdateNavigatorIcon();
        }
    }

    /// <summary>
    /// Moves the panels to orientation-specific spots scaled by CalcPosScreenRatio. The list and
    /// show buttons are placed relative to the left box, for example 200 units to either side and
    /// 126 below in landscape. The camera placement and effect scale are then updated for the new
    /// screen size.
    /// </summary>
    public void OnOrientationChanged()
    {
        // 가로모드
        if (RotationManager.Instance.isLandscape)
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327) ;

            _rightBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(296, 0);

            _leftBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-325, 0);

            nameLabel.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-325, 210);
            _buttonListObj.transform.localPosition = new Vector3(_leftBox.transform.localPosition.x - 200, _leftBox.transform.localPosition.y - 126);
            _buttonShowObj.transform.localPosition = new Vector3(_leftBox.transform.localPosition.x + 200, _leftBox.transform.localPosition.y - 126);

            //UILabel

            _leftInfoBoxObj.transform.localPosition = new Vector3(0, -225);
            _leftSetInfoBoxObj.transform.localPosition = new Vector3(0, -225);
            _statusBoxObj.transform.localPosition = new Vector3(0, -260);
        }
        // 세로모드
        else
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
            _rightBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -282);
            _leftBox.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 246);

            nameLabel.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 460);
            _buttonListObj.transform.localPosition = new Vector3(-270, -190); ;
            _buttonListObj.transform.localPosition = new Vector3(_leftBox.transform.localPosition.x - 270, _leftBox.transform.localPosition.y - 186);
            _buttonShowObj.transform.localPosition = new Vector3(270, -190); ;
            _buttonShowObj.transform.localPosition = new Vector3(_leftBox.transform.localPosition.x + 270, _leftBox.transform.localPosition.y - 186);

            //UILabel
            _leftInfoBoxObj.transform.localPosition = new Vector3(0, -193);
            _leftSetInfoBoxObj.transform.localPosition = new Vector3(0, -176);
            _statusBoxObj.transform.localPosition = new Vector3(0, -190);
        }

        SetTargetTrans();
        SetCardEffectScale();
    }
    #endregion
}
