/*
 * Runs the character customize screen. On entry it changes the scene lighting and moves the
 * selected player actor to a preview spot in front of a dedicated 3D camera. It then fills three
 * toggle grids (hair style, hair colour and eye colour) from the customizing table rows for the
 * character's class. Clicking an owned item commits its index and applies it to the actor;
 * clicking an unowned item previews it and opens a buy popup, and the server's reply unlocks that
 * item. The OK button sends the three committed choices; leaving without that confirmation
 * restores the choices found on entry, then puts back the actor, the lights and the audio
 * listener. The camera pose and field of view follow the zoom state and screen orientation, and
 * the camera eases toward them each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCustomizeR)]
public class WindowCustomizeR : BaseMainWindow
{
    private UITexture directingTextureUi;
    /// <summary>
    /// Zoomed-out camera poses: slot 0 is used in landscape and slot 1 in portrait, matching how
    /// SetTargetTrans picks its index.
    /// </summary>
    private Transform[] _cameraTransform;
    /// <summary>
    /// Zoomed-in camera poses, indexed the same way as _cameraTransform (0 landscape, 1 portrait).
    /// </summary>
    private Transform[] _cameraZoomTransform;
    /// <summary>
    /// Base field of view per orientation slot; Awake sets 30 for landscape and 40 for portrait.
    /// </summary>
    private float[] _fovValue;
    private Transform _characterPosTransform;
    private Camera _camera;
    private CharacterData _characterData;
    private bool _isStartingCustomizeScene;
    /// <summary>
    /// Class of the character being edited; every customizing table lookup made after entry is
    /// keyed by it.
    /// </summary>
    private CharacterClassType selectedClass;
    /// <summary>
    /// Area that receives drag events; horizontal drags spin the previewed actor.
    /// </summary>
    public GameObject previewRectObject;
    /// <summary>
    /// Pose and field of view the camera moves toward in Update; SetTargetTrans is the only method
    /// that writes them.
    /// </summary>
    private Vector3 _targetPosition;
    private Quaternion _targetRotation;
    private float _targetFOV;
    /// <summary>
    /// Current zoom state; OnZoomIn and OnZoomOut return early when it already has the requested
    /// value.
    /// </summary>
    private bool _zoomIn;

    [Header("CustomizeBox")]
    public UIButton customizeOKButton;
    public UIButton customizeCancelButton;
    [Header("Hair")]
    public UIGrid hairGrid;
    public GameObject hairGridItemObject;
    /// <summary>
    /// Committed hair index, which is the 1-based index column of a table row, not a grid position.
    /// </summary>
    private int _selectHairIndex;
    [Header("Hair Color")]
    public UIGrid hairColorGrid;
    public GameObject hairColorGridItemObject;
    private int _selectHairColorIndex;
    [Header("Eye Color")]
    public UIGrid eyeColorGrid;
    public GameObject eyeColorGridItemObject;
    /// <summary>
    /// Starts at 1 while the other two committed indices start at 0; RefreshCustomizeInfo
    /// overwrites each of them only when a row matches the character's current look.
    /// </summary>
    private int _selectEyeIndex = 1;
    private UIScrollView hairScrollView;
    private UIScrollView hairColorScrollView;
    private UIScrollView eyeColorScrollView;
    public GameObject popupBuyObject;

    private GameObject zoomInObject;
    private GameObject zoomOutObject;

    private GameObject _titleBoxObj;
    private GameObject _backBtnObj;
    private GameObject _customizeObj;
    private GameObject _zoomBtnObj;
    private GameObject _popupBuyBackGroundObj;
    private GameObject _popupBuyWindowObj;

    /// <summary>
    /// Indices matched on entry; CancelCustomize puts these back when the window closes without a
    /// confirmed change.
    /// </summary>
    private int _origHairIndex;
    private int _origHairColorIndex;
    private int _origEyeIndex;
    /// <summary>
    /// Set only in the confirmation popup after a successful decorate reply, so that OnExitWindow
    /// skips the revert.
    /// </summary>
    private bool _requestChangeCustomize;

    private ActorController _actorController;
    /// <summary>
    /// Guard and saved state for the borrowed actor; ShowCharacter records its transform, active
    /// flag, pose and nav agent so that HideSelectedCharacter can restore them.
    /// </summary>
    private bool _showPreview;
    private Transform _prevTransform;
    private bool _prevActive;
    private Vector3 _prevPosition;
    private Quaternion _prevRotation;
    private UnityEngine.NavMeshAgent _prevNavMeshAgent;
    private Vector3 _prevLookAt;

    /// <summary>
    /// Reused buffer for building atlas and sprite names, cleared before each use.
    /// </summary>
    System.Text.StringBuilder cachedString = new System.Text.StringBuilder();
    /// <summary>
    /// Zero-based main class number (mainClassType minus 1); it picks the hair atlas and the
    /// hair-colour sprite type.
    /// </summary>
    private int _selectedMainClassButton;

    /// <summary>
    /// Item shown in the buy popup; OnClickBuyOk, OnRecvBuyCustomize and OnClickBuyCancel all act
    /// on it, and nothing clears it after use.
    /// </summary>
    private CharacterCustomizingData _currentBuyCustomizingData;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CUSTOMIZE;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
    }

    void Awake()
    {
        // Each cached reference is filled only when still null, so a second Awake does not search
        // the scene again. The scene paths are absolute, so the customize scene assets must
        // already be loaded.
        if (_fovValue == null)
        {
            _fovValue = new float[2];
            _fovValue[0] = 30.0f;
            _fovValue[1] = 40.0f;
        }
        if (_cameraTransform == null)
        {
            _cameraTransform = new Transform[2];
            _cameraTransform[0] = GameObject.Find("Scene_Asset/CharacterCreateViwe/Customize/CameraPos").transform;
            _cameraTransform[1] = GameObject.Find("Scene_Asset/CharacterCreateViwe/Customize/CameraPos_POT").transform;
        }
        if (_cameraZoomTransform == null)
        {
            _cameraZoomTransform = new Transform[2];

            _cameraZoomTransform[0] = GameObject.Find("Scene_Asset/CharacterCreateViwe/Customize/CameraZoomPos").transform;
            _cameraZoomTransform[1] = GameObject.Find("Scene_Asset/CharacterCreateViwe/Customize/CameraZoomPos_POT").transform;
        }
        if (_characterPosTransform == null)
        {
            _characterPosTransform = GameObject.Find("Scene_Asset/CharacterCreateViwe/Customize/CharacterPos").transform;
        }
        if (_titleBoxObj == null)
        {
            _titleBoxObj = this.transform.Find("TitleBox").gameObject;
        }
        if (_backBtnObj == null)
        {
            _backBtnObj = this.transform.Find("ButtonBack").gameObject;
        }
        if (_customizeObj == null)
        {
            _customizeObj = this.transform.Find("CustomizeCharacter").gameObject;
        }
        if (_zoomBtnObj == null)
        {
            _zoomBtnObj = this.transform.Find("ZoomButton").gameObject;
        }
        if (_popupBuyBackGroundObj == null)
        {
            _popupBuyBackGroundObj = this.transform.Find("PopupBuy/BackGround").gameObject;
        }
        if (_popupBuyWindowObj == null)
        {
            _popupBuyWindowObj = this.transform.Find("PopupBuy/Window").gameObject;
        }
        if (directingTextureUi == null)
        {
            directingTextureUi = this.transform.Find("Texture").GetComponent<UITexture>();
        }
        if (_camera == null)
        {
            _camera = this.transform.Find("Camera3D").GetComponent<Camera>();
        }
        // The scroll views are the nearest UIScrollView above each grid; their drag amount is
        // reset after every refresh.
        hairScrollView = hairGrid.GetComponentInParent<UIScrollView>();
        hairColorScrollView = hairColorGrid.GetComponentInParent<UIScrollView>();
        eyeColorScrollView = eyeColorGrid.GetComponentInParent<UIScrollView>();
        if( zoomInObject == null )
        {
            zoomInObject = transform.Find("ZoomButton/Zoom").gameObject;
        }
        if( zoomOutObject == null )
        {
            zoomOutObject = transform.Find("ZoomButton/Out").gameObject;
        }
        // Each template is moved out from under its grid and hidden. Clones made from it in
        // RefreshCustomizeInfo become the grid's children, and the template itself stays outside
        // the grid that the refresh clears.
        hairGridItemObject.transform.parent = hairGrid.transform.parent;
        hairGridItemObject.SetActive(false);
        hairColorGridItemObject.transform.parent = hairColorGrid.transform.parent;
        hairColorGridItemObject.SetActive(false);
        eyeColorGridItemObject.transform.parent = eyeColorGrid.transform.parent;
        eyeColorGridItemObject.SetActive(false);
        _isStartingCustomizeScene = false;
        popupBuyObject.SetActive(false);
    }

    void Start()
    {
        // Drag handling is registered once, because Start runs once; the customize buttons are
        // wired at the same time.
        UIEventListener.Get(previewRectObject).onDrag += OnDragPreview;
        InitCustommizeTap();
    }


    void OnEnable()
    {
        // Unity runs Awake before OnEnable, so the objects that OnOrientationChanged moves are
        // already cached. Calling it at once lays the window out for the current orientation and
        // snaps the camera.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    override public void Close()
    {

    }
    
    private void InitWindow()
    {
        // The selected character can change between visits, so both entry and resume read it
        // again.
        _characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        selectedClass = _characterData.classType;
        StaticFunction.SetMainMenuButtonGroup(false);
    }
    
    override public void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // Order matters: InitWindow supplies _characterData, which the refresh started by
        // StartCustomizScene reads, and StartCustomizScene sets the flag that
        // HideSelectedCharacter later checks.
        InitWindow();
        StartCustomizScene();
        ShowCharacter();
        _requestChangeCustomize = false;
    }
    
    override public void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindow();
    }
    
    override public void OnExitWindow()
    {
        // Without a confirmed decorate, the actor goes back to the hair, colour and eyes it had on
        // entry.
        if (_requestChangeCustomize == false)
        {            
            CancelCustomize();
        }
        ShowHelmet(true);
        // This must run before EndCustomizScene, which clears _isStartingCustomizeScene; if the
        // order were reversed, HideSelectedCharacter would return without restoring the actor.
        HideSelectedCharacter();
        EndCustomizScene();
        popupBuyObject.SetActive(false);
        StaticFunction.SetMainMenuButtonGroup(true);
        if (_actorController != null)
        {
            // Removes the AudioListener that ShowCharacter added to the actor, then turns the 2D
            // camera's listener back on.
            AudioListener audioListener = _actorController.gameObject.GetComponent<AudioListener>();
            if (null != audioListener)
            {
                Destroy(audioListener);
            }
        }
        VillageHud.instance.Enable2DCameraAudioListener(true);
    }
    
    override public void OnClickBackButton()
    {
        TryToPopWindow();
        // When the customize screen was opened from character select, that window is initialised
        // again with its own nextWindow and shown.
        if (preActiveWindow == typeof(WindowCharacterSelect))
        {
            WindowCharacterSelect characterSelect = WindowManager.instance.GetWindow<WindowCharacterSelect>();
            characterSelect.Init(characterSelect.nextWindow);
            characterSelect.SetWindowActive(true);
        } 
    }
    
    void Update()
    {
        // Each frame covers deltaTime×12 of the remaining gap, for example 0.2 of it at 60 fps.
        // The camera approaches its target quickly at first and then more slowly.
        _camera.transform.position = Vector3.Lerp(_camera.transform.position, _targetPosition, Time.deltaTime * 12.0f);
        _camera.transform.rotation = Quaternion.Lerp(_camera.transform.rotation, _targetRotation, Time.deltaTime * 12.0f);
        _camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, _targetFOV, Time.deltaTime * 12.0f);
    }
    
    public void StartCustomizScene()
    {
        _isStartingCustomizeScene = true;
        // Applies the customize lighting and turns off all lights under the main 3D camera,
        // including inactive ones; EndCustomizScene sets its own ambient values and turns those
        // lights back on.
        RenderSettings.ambientLight = new Color(0.56470588235f, 0.47450980392f, 0.54509803921f);
        RenderSettings.ambientIntensity = 0.45f;

        Light[] lights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
        foreach (Light light in lights)
        {
            light.enabled = false;
        }
        // A negative depth orders this window's camera among the other cameras.
        _camera.depth = -1.0f;
        InitPreview();
        directingTextureUi.gameObject.SetActive(false);
        VillageHud.instance.ShowUIWithoutTop(false);
    }
    
    private void InitPreview()
    {
        // _zoomIn is forced to true so that OnZoomOut's early return does not fire; the camera
        // target is then always reset to the zoomed-out pose and the zoom buttons are reset.
        _zoomIn = true;
        OnClickZoomOut();
        ShowHelmet(false);

        // The coroutine runs on GameManager, so its life is not tied to this window's object. It
        // has no yield before its end, so its whole body runs inside this StartCoroutine call.
        GameManager.instance.StartCoroutine(RefreshCustomizeInfo());
    }
    
    void OnDragPreview(GameObject go, Vector2 delta)
    {
        if( _actorController != null )
        {
            // Dragging right by delta.x turns the actor by -delta.x degrees around its vertical
            // axis.
            _actorController.transform.Rotate( 0.0f, -delta.x, 0.0f );
        }
    }
    
    public void EndCustomizScene()
    {
        RenderSettings.ambientLight = new Color(0.52941176470588f, 0.41568627450980f, 0.41568627450980f);
        RenderSettings.ambientIntensity = 0.7f;
        Light[] lights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
        foreach (Light light in lights)
        {
            light.enabled = true;
        }
        VillageHud.instance.ShowUIWithoutTop(true);
        _isStartingCustomizeScene = false;
    }
    
    private void ShowCharacter()
    {
        // Prevents a second entry from overwriting the saved original pose with the preview pose.
        if( _showPreview == true )
        {
            return;
        }
        // If the team manager has no actor for this character, nothing is moved and
        // _actorController keeps its earlier value.
        PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _characterData.guid);
        if ( actor != null )
        {
            _showPreview = true;
            _prevTransform = actor.transform;
            _prevActive = actor.actorController.gameObject.activeSelf;
            _prevPosition = actor.transform.position;
            _prevRotation = actor.transform.rotation;
            _prevNavMeshAgent = actor.actorController.navMeshAgent;
            // The nav agent is switched off before the actor is placed on the preview spot, and
            // HideSelectedCharacter switches it back on.
            _prevNavMeshAgent.enabled = false;
            PlayerActor controlActor= GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if( controlActor != null )
            {
                // The controlled actor's position is kept as the look-at point passed to
                // SetCharacterPreviewOff on exit; when there is no controlled actor, the earlier
                // value stays.
                _prevLookAt = controlActor.transform.position;          
            }            
            actor.actorController.gameObject.SetActive(true);
            actor.transform.position = _characterPosTransform.position;
            actor.transform.rotation = _characterPosTransform.rotation;
            actor.actorController.SetAnimation(ActionKind.IDLE_CREATE);
            _actorController = actor.actorController;
            // The previewed actor carries the audio listener while the 2D camera's listener is
            // disabled; OnExitWindow reverses both steps.
            _actorController.gameObject.AddComponent<AudioListener>();
            VillageHud.instance.Enable2DCameraAudioListener(false);
        }
    }
    
    private void HideSelectedCharacter()
    {
        if( _isStartingCustomizeScene == false )
        {
            return;
        }
        // The !_prevTransform check uses Unity's object test, which also fails when the saved
        // actor has been destroyed.
        if (_showPreview == false || !_prevTransform)
        {
            return;
        }
        PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _characterData.guid);
        if ( actor != null )
        {
            actor.actorController.SetAnimation(ActionKind.IDLE);
        }
        // Position, rotation, nav agent and active flag go back to the values saved in
        // ShowCharacter, and the saved references are then cleared so that the next entry can
        // record fresh ones.
        _prevTransform.position = _prevPosition;
        _prevTransform.rotation = _prevRotation;
        _prevNavMeshAgent.enabled = true;
        CameraController.camera3d.SetCharacterPreviewOff( _prevLookAt );
        _prevTransform.gameObject.SetActive(_prevActive);
        _showPreview = false;
        _prevTransform = null;
        _prevNavMeshAgent = null;
    }
    
    private IEnumerator RefreshCustomizeInfo()
    {
        List<CharacterCustomizingData> customizingDataList = TableManager.instance.GetTable<CharacterCustomizingTable>()
                                                            .GetCharacterCustomizingData(_characterData.classType);

        // mainClassType starts at 1, so main class 1 gives 0 here.
        _selectedMainClassButton = (int)_characterData.mainClassType-1;

        // First pass: finds the rows that match the character's current hair prefab, its three
        // hair colours and its eye colour, and records their indices as both original and
        // selected. When several rows match, the last one wins; when none matches, the earlier
        // value stays.
        for (int i = 0; i < customizingDataList.Count; ++i)
        {
            if (customizingDataList[i].type == CustomizingType.HairStyle)
            {
                if (customizingDataList[i].hairPrefab == _characterData.hairPrefab)
                {
                    _origHairIndex = customizingDataList[i].index;
                    _selectHairIndex = customizingDataList[i].index;
                }
            }
            else if (customizingDataList[i].type == CustomizingType.HairColor)
            {
                Color hairColor1;
                ColorUtility.TryParseHtmlString(customizingDataList[i].hairColor[0], out hairColor1);
                Color hairColor2;
                ColorUtility.TryParseHtmlString(customizingDataList[i].hairColor[1], out hairColor2);
                Color hairColor3;
                ColorUtility.TryParseHtmlString(customizingDataList[i].hairColor[2], out hairColor3);
                if (_characterData.hairColor1 == hairColor1
                    && _characterData.hairColor2 == hairColor2
                    && _characterData.hairColor3 == hairColor3)
                {
                    _origHairColorIndex = customizingDataList[i].index;
                    _selectHairColorIndex = customizingDataList[i].index;
                }
            }
            else if (customizingDataList[i].type == CustomizingType.EyesColor)
            {
                Color eyeColor;
                ColorUtility.TryParseHtmlString(customizingDataList[i].eyeColor, out eyeColor);
                if (_characterData.eyeColor == eyeColor)
                {
                    _origEyeIndex = customizingDataList[i].index;
                    _selectEyeIndex = customizingDataList[i].index;
                }
            }
        }
        
        UIAtlas hairAtlas = null;
        cachedString.Remove(0, cachedString.Length);
        // Integer division groups main classes in fours. For example, button values 0 to 3 load
        // CustomizeHair0Atlas, and 4 loads CustomizeHair1Atlas.
        cachedString.AppendFormat("CustomizeHair{0}Atlas", _selectedMainClassButton/4);
        string path = string.Format("UI/UIAtlas/{0}", cachedString.ToString());
        GameObject atlasObject = jRes.LoadData_UI<GameObject>(path);
        // When the atlas does not load, hairAtlas stays null and the hair icons get no atlas.
        if (atlasObject != null)
        {
            hairAtlas = atlasObject.GetComponent<UIAtlas>();
        }
        // Old items are cleared before cloning, so a repeated refresh does not pile up duplicates.
        hairGrid.DeleteAllChild();   
        hairColorGrid.DeleteAllChild();   
        eyeColorGrid.DeleteAllChild();   
        
        CharacterCreateData createData = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(_characterData.classType);
        
        // Second pass: rows become grid items in table order. Later code treats the grid child at
        // position index-1 as the row with that 1-based index, so each type's rows must run 1, 2,
        // 3… in this order.
        for (int index = 0; index < customizingDataList.Count; ++index)
        {
            if (customizingDataList[index].type == CustomizingType.HairStyle)
            {
                GameObject obj = NGUITools.AddChild(hairGrid.gameObject, hairGridItemObject);
                obj.SetActive(true);
                InitGridItem(obj, customizingDataList[index], hairAtlas, createData.className, false);
            }
            else if (customizingDataList[index].type == CustomizingType.HairColor)
            {
                GameObject obj = NGUITools.AddChild(hairColorGrid.gameObject, hairColorGridItemObject);
                obj.SetActive(true);
                InitGridItem(obj, customizingDataList[index], hairAtlas, createData.className, false);
            }
            else if (customizingDataList[index].type == CustomizingType.EyesColor)
            {
                GameObject obj = NGUITools.AddChild(eyeColorGrid.gameObject, eyeColorGridItemObject);
                obj.SetActive(true);
                InitGridItem(obj, customizingDataList[index], hairAtlas, createData.className, false);
            }
        }
        hairGrid.Reposition();
        hairColorGrid.Reposition();
        eyeColorGrid.Reposition();

        // reposition 했는데도 스크롤 위치가 좌표 0,0 아닌 엉뚱한 곳에 가있는 버그 수정
        hairScrollView.SetDragAmount( 0.0f, 0.0f, false );
        hairColorScrollView.SetDragAmount( 0.0f, 0.0f, false );
        eyeColorScrollView.SetDragAmount( 0.0f, 0.0f, false );
        yield break;
    }
    
    private void InitCustommizeTap()
    {
        // EventDelegate.Set replaces any existing handlers rather than adding to them.
        EventDelegate.Set(customizeOKButton.onClick, OnClickCustomizeOkButton);
        EventDelegate.Set(customizeCancelButton.onClick, OnClickCustomizeCancelButton);
    }

    private void OnClickCustomizeOkButton()
    {
        // Ignored while a character-creation packet is still pending.
        if (GameManager.instance.sentCreateCharacterPacket == true)
        {
            return;
        }
       
        PopupManager.instance.ShowTwobuttonPopup(
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_Customize"),
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
            delegate() { DecorateCharacter(_characterData); },
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"));
    }
    
    private void OnClickCustomizeCancelButton()
    {
        OnZoomOut();
        ShowHelmet(true);
        // Only restores the zoom and helmet here; reverting the look is left to OnExitWindow,
        // since _requestChangeCustomize is still false.
        StaticFunction.ProcessBackButton();
    }
    
    private void OnClickHairToggleButton(int number, bool isOn)
    {
        // Toggle groups also report the item being switched off; only the item switched on is
        // acted on.
        if (isOn == true)
        {
            CharacterCustomizingData data = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairStyle, number);
            if (data == null)
                return;

            // An owned item becomes the committed choice. An unowned one is only previewed: the
            // committed index stays unchanged and the buy popup opens.
            if (_characterData.openCustomizeIDs.Contains(data.uniqueId))
            {
                _selectHairIndex = number;
                SetHair(_selectHairIndex);
                // The hair colour is applied again after each hair change, using the committed
                // colour index.
                SetHairColor(_selectHairColorIndex);
            }
            else
            {
                SetHair(number);
                SetHairColor(_selectHairColorIndex);
                ShowPopupBuy(data);
            }
        }
    }
    
    private void SetHair(int index)
    {
        CharacterCustomizingData data = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairStyle, index);
        if (data == null)
            return;

        // characterData refers to the same object as _characterData, so the change is made on the
        // selected character itself.
        CharacterData characterData = _characterData;
        characterData.GetActorBody().SetHairPrefab(data.hairPrefab);
    }
    
    private void OnClickHairColorToggleButton(int number, bool isOn)
    {
        if (isOn == true)
        {
            CharacterCustomizingData data = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairColor, number);
            if (data == null)
                return;

            if (_characterData.openCustomizeIDs.Contains(data.uniqueId))
            {
                _selectHairColorIndex = number;
                SetHairColor(_selectHairColorIndex);
            }
            else
            {
                SetHairColor(number);
                ShowPopupBuy(data);
            }
        }
    }

    /// <summary>
    /// Copies the row's three hair colour strings into hairColor1 to hairColor3, along with
    /// shininess and intensity, then rebuilds the hair part so the actor shows them. The row is
    /// looked up again for each field.
    /// </summary>
    public void SetHairColor(int number)
    {
        CharacterData characterData = _characterData;

        Color newColor;
        ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairColor, number).hairColor[0], out newColor);
        characterData.hairColor1 = newColor;
        ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairColor, number).hairColor[1], out newColor);
        characterData.hairColor2 = newColor;
        ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairColor, number).hairColor[2], out newColor);
        characterData.hairColor3 = newColor;
        characterData.hairShininess = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairColor, number).hairShininess;
        characterData.hairIntensity = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.HairColor, number).hairIntensity;

        characterData.GetActorBody().OnChangeParts(characterData, CharacterPrefabParts.Hair, String.Empty);
    }
    
    private void OnClickEyeColorToggleButton(int number, bool isOn)
    {
        if (isOn == true)
        {
            CharacterCustomizingData data = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.EyesColor, number);
            if (data == null)
                return;

            if (_characterData.openCustomizeIDs.Contains(data.uniqueId))
            {
                _selectEyeIndex = number;
                SetEyeColor(_selectEyeIndex);
            }
            else
            {
                SetEyeColor(number);
                ShowPopupBuy(data);
            }
        }
    }

    /// <summary>
    /// Parses the row's eye colour into the character data and rebuilds the face part to show it.
    /// </summary>
    private void SetEyeColor(int number)
    {
        CharacterData characterData = _characterData;

        Color newColor;
        ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(selectedClass, CustomizingType.EyesColor, number).eyeColor, out newColor);
        characterData.eyeColor = newColor;

        characterData.GetActorBody().OnChangeParts(characterData, CharacterPrefabParts.Face, String.Empty);
    }

    private void ShowPopupBuy(CharacterCustomizingData customizingData)
    {
        popupBuyObject.SetActive(true);

        UIAtlas atlas = null;
        GameObject useObject = null;
        GameObject hairObject = popupBuyObject.transform.Find("Window/IconBox/Hair").gameObject;
        GameObject hairColorObject = popupBuyObject.transform.Find("Window/IconBox/HairColor").gameObject;
        GameObject eyeColorObject = popupBuyObject.transform.Find("Window/IconBox/EyeColor").gameObject;
        // All three icon boxes are hidden first, so only the box for this item's type is visible.
        hairObject.SetActive(false);
        hairColorObject.SetActive(false);
        eyeColorObject.SetActive(false);

        switch (customizingData.type)
        {
        case CustomizingType.HairStyle:
            useObject = hairObject;
            // The box's sprite keeps its own atlas; InitGridItem sets that same atlas again.
            atlas = useObject.transform.Find("Icon").GetComponent<UISprite>().atlas;
            break;
        case CustomizingType.HairColor:
            useObject = hairColorObject;
            atlas = useObject.transform.Find("HairFront").GetComponent<UISprite>().atlas;
            break;
        case CustomizingType.EyesColor:
            useObject = eyeColorObject;
            atlas = useObject.transform.Find("Icon").GetComponent<UISprite>().atlas;
            break;
        }

        CharacterCreateData createData = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(_characterData.classType);
        // onlyData is true, so the popup icon gets the item's price and look but no toggle handler
        // and no selection.
        InitGridItem(useObject, customizingData, atlas, createData.className, true);
        useObject.SetActive(true);
        _currentBuyCustomizingData = customizingData;
    }

    public void OnClickBuyOk()
    {
        if (_currentBuyCustomizingData == null)
            return;

        // Cost type 1 is checked with CheckGold, and type 2 against the player's cash. Any other
        // cost type is sent without a check.
        switch (_currentBuyCustomizingData.costType)
        {
        case 1: // 금
            if (StaticFunction.CheckGold(_currentBuyCustomizingData.costAmount) == false)
                return;
            break;
        case 2: // 다이아
            if (_currentBuyCustomizingData.costAmount > GameManager.instance.playerData.cash)
            {
                Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughDia"));
                return;
            }
            break;
        }

        // The checks passed: the purchase is sent, and OnRecvBuyCustomize applies the reply.
        List<CharacterCustomizingData> listBuy = new List<CharacterCustomizingData>();
        listBuy.Add(_currentBuyCustomizingData);
        ApiClient.instance.SendPacket(new PktBuyCustomize(_characterData.guid, listBuy), OnRecvBuyCustomize, true);
    }

    private void OnRecvBuyCustomize(object req, ApiClient client)
    {
        MetaNetworkManager.Log( client.debugLogString );
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktBuyCustomize res = (PktBuyCustomize)req;
        JsonBuyCustomize json = res.response;

        PlayerData playerData = GameManager.instance.playerData;
        // Gold, paid cash and free cash are replaced with the server's values, not adjusted here.
        playerData.UpdateGold(json.Gold);
        playerData.UpdatePayCash(json.Cash);
        playerData.UpdateFreeCash(json.Free_cash);

        // The owned-item list is replaced with the server's list; later ownership checks read this
        // list.
        _characterData.openCustomizeIDs = json.OpenCustomizeIDs;
        Transform trans = null;
        switch (_currentBuyCustomizingData.type)
        {
        case CustomizingType.HairStyle:
            // GetChild(index-1) depends on the grid order set up in RefreshCustomizeInfo. For
            // example, the row with index 3 is the third child.
            trans = hairGrid.GetChild(_currentBuyCustomizingData.index-1);
            _selectHairIndex = _currentBuyCustomizingData.index;
            break;
        case CustomizingType.HairColor:
            trans = hairColorGrid.GetChild(_currentBuyCustomizingData.index-1);
            _selectHairColorIndex = _currentBuyCustomizingData.index;
            break;
        case CustomizingType.EyesColor:
            trans = eyeColorGrid.GetChild(_currentBuyCustomizingData.index-1);
            _selectEyeIndex = _currentBuyCustomizingData.index;
            break;
        }

        if (trans != null)
        {
            // The bought item is marked selected and its price labels are hidden, as InitGridItem
            // does for owned items.
            trans.GetComponent<UIToggle>().value = true;
            trans.Find("PriceBox/IconDia").gameObject.SetActive(false);
            trans.Find("PriceBox/PriceCount").gameObject.SetActive(false);
        }

        // The HUD's account display is refreshed only when the HUD UI exists.
        if (VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().UpdateAccountInfo();
        }
        popupBuyObject.SetActive(false);
    }

    public void OnClickBuyCancel()
    {
        if (_currentBuyCustomizingData == null)
            return;

        Transform trans = null;
        // Puts back the committed look that the preview replaced (hair together with its colour
        // for a hair style), then selects the committed item's toggle in its grid.
        switch (_currentBuyCustomizingData.type)
        {
        case CustomizingType.HairStyle:
            SetHair(_selectHairIndex);
            SetHairColor(_selectHairColorIndex);
            trans = hairGrid.GetChild(_selectHairIndex-1);
            break;
        case CustomizingType.HairColor:
            SetHairColor(_selectHairColorIndex);
            trans = hairColorGrid.GetChild(_selectHairColorIndex-1);
            break;
        case CustomizingType.EyesColor:
            SetEyeColor(_selectEyeIndex);
            trans = eyeColorGrid.GetChild(_selectEyeIndex-1);
            break;
        }
        if (trans != null)
            trans.GetComponent<UIToggle>().value = true;

        popupBuyObject.SetActive(false);
    }

    private void CancelCustomize()
    {
        // Reverts to the indices matched on entry; all three parts are applied even if only one of
        // them changed.
        SetHair(_origHairIndex);
        SetHairColor(_origHairColorIndex);
        SetEyeColor(_origEyeIndex);
    }

    public void OnClickZoomIn()
    {
        OnZoomIn();
        zoomInObject.SetActive(false);
        zoomOutObject.SetActive(true);
    }
    
    public void OnClickZoomOut()
    {
        OnZoomOut();
        zoomInObject.SetActive(true);
        zoomOutObject.SetActive(false);
    }

    /// <summary>
    /// The closure captures the toggle and the row index, so each change calls the handler with
    /// that index and the toggle's current value. Set replaces any previous handler on the toggle.
    /// </summary>
    private void InitCommonCustommize(UIToggle toggles, System.Action<int, bool> callback, int arg1)
    {
        EventDelegate.Set(toggles.onChange, delegate { callback(arg1, toggles.value); });
    }
    
    private void InitGridItem(GameObject go, CharacterCustomizingData customizingData, UIAtlas atlas, string className, bool onlyData)
    {
        // Owned items hide their price. Other items show the currency icon for their cost type and
        // the amount with group separators, for example 12000 as 12,000 in an English culture.
        if (_characterData.openCustomizeIDs.Contains(customizingData.uniqueId))
        {
            go.transform.Find("PriceBox/IconDia").gameObject.SetActive(false);
            go.transform.Find("PriceBox/PriceCount").gameObject.SetActive(false);
        }
        else
        {
            go.transform.Find("PriceBox/IconDia").GetComponent<UISprite>().spriteName = UIHelper.instance.GetRewardEtcTypeSpriteIconName_DailyMission(customizingData.costType);
            go.transform.Find("PriceBox/PriceCount").GetComponent<UILabel>().text = string.Format("{0:N0}", customizingData.costAmount);
        }
        
        switch (customizingData.type)
        {
        case CustomizingType.HairStyle:
            cachedString.Remove(0, cachedString.Length);
            // Builds the icon name from the lowercase class name and a two-digit index. For
            // example, a class name "Abc" with index 3 gives hair_abc03.
            cachedString.AppendFormat("hair_{0}{1:00}", className.ToLower(), customizingData.index);
            UISprite hairIconSprite = go.transform.Find("Icon").GetComponent<UISprite>();
            hairIconSprite.atlas = atlas;
            hairIconSprite.spriteName = cachedString.ToString();
            if( onlyData == false )
            {
                InitCommonCustommize(go.GetComponent<UIToggle>(), OnClickHairToggleButton, customizingData.index);
                if (_selectHairIndex == customizingData.index)
                {
                    go.GetComponent<UIToggle>().value = true;
                }
            }
            break;
        case CustomizingType.HairColor:
            cachedString.Remove(0, cachedString.Length);
            // The hair-colour icon sprite depends on the main class, for example button 0 gives
            // haircolor_front_type1. It is tinted with the row's second colour.
            cachedString.AppendFormat("haircolor_front_type{0}", _selectedMainClassButton+1);
            UISprite hairColorSprite = go.transform.Find("HairFront").GetComponent<UISprite>();
            hairColorSprite.atlas = atlas;
            hairColorSprite.spriteName = cachedString.ToString();
            Color hairColor;
            ColorUtility.TryParseHtmlString(customizingData.hairColor[1], out hairColor);
            hairColorSprite.color = hairColor;
            if( onlyData == false )
            {
                InitCommonCustommize(go.GetComponent<UIToggle>(), OnClickHairColorToggleButton, customizingData.index);
                if (_selectHairColorIndex == customizingData.index)
                {
                    go.GetComponent<UIToggle>().value = true;
                }
            }
            break;
        case CustomizingType.EyesColor:
            // Eye icons keep the atlas set on the item and are only tinted with the row's colour.
            UISprite eyeColorSprite = go.transform.Find("Icon").GetComponent<UISprite>();
            Color eyeColor;
            ColorUtility.TryParseHtmlString(customizingData.eyeColor, out eyeColor);
            eyeColorSprite.color = eyeColor;
            if( onlyData == false )
            {
                InitCommonCustommize(go.GetComponent<UIToggle>(), OnClickEyeColorToggleButton, customizingData.index);
                if (_selectEyeIndex == customizingData.index)
                {
                    go.GetComponent<UIToggle>().value = true;
                }
            }
            break;
        }
    }

    public void OnZoomIn()
    {
        if ( _zoomIn == true  )
        {
            return;
        }
        _zoomIn = true;
        SetTargetTrans( _zoomIn );
    }

    /// <summary>
    /// Picks slot 0 in landscape and slot 1 in portrait, then sets the zoomed or normal pose.
    /// isSetCamera places the camera there at once instead of letting Update ease it.
    /// </summary>
    private void SetTargetTrans( bool isZoom, bool isSetCamera = false )
    {
        int index = 0;
        if ( RotationManager.Instance.isLandscape == false )
        {
            index = 1;
        }

        if ( isZoom == true )
        {
            _targetPosition = _cameraZoomTransform[index].position;
            _targetRotation = _cameraZoomTransform[index].rotation;
        }
        else
        {
            _targetPosition = _cameraTransform[index].position;
            _targetRotation = _cameraTransform[index].rotation;
        }
        
        if (RotationManager.Instance.isLandscape == true)
        {
            // In landscape the field of view grows with the UI root height. For example, a height
            // of 720 gives 30, and 900 gives 30 + 180/30 = 36.
            _targetFOV = _fovValue[index] + (RotationManager.Instance.uirootHeight - 720) / _fovValue[index];
        }
        else
        {
            _targetFOV = _fovValue[index];
        }

        if ( isSetCamera == true && _camera != null )
        {
            _camera.transform.position = _targetPosition;
            _camera.transform.rotation = _targetRotation;
            _camera.fieldOfView = _targetFOV;
        }
    }
    
    public void OnZoomOut()
    {
        if ( _zoomIn == false  )
        {
            return;
        }
        _zoomIn = false;

        
        SetTargetTrans( _zoomIn );
    }
    
    private void ShowHelmet(bool show)
    {
        // Does nothing before InitWindow has set _characterData.
        if (_characterData != null)
        {
            _characterData.GetActorBody().HideHelmetTemporary(!show);
        }
    }

    private void DecorateCharacter(CharacterData data)
    {
        // The chosen hair, hair colour and eye colour are sent by their table ids; a choice that no
        // row of the class holds sends 0, which leaves that kind as it is.
        CharacterCustomizingTable table = TableManager.instance.GetTable<CharacterCustomizingTable>();
        PktDecorateCharacter pkt = new PktDecorateCharacter(data, table.GetUniqueId(selectedClass, CustomizingType.HairStyle, _selectHairIndex),
            table.GetUniqueId(selectedClass, CustomizingType.HairColor, _selectHairColorIndex),
            table.GetUniqueId(selectedClass, CustomizingType.EyesColor, _selectEyeIndex), 0, 0);
        // The loading indicator is keyed by this packet and cleared in DecorateCharacterOK with
        // the same request object.
        Overlay.instance.ActivateLoadingIndicatorReq(pkt);
        ApiClient.instance.SendPacket(pkt, DecorateCharacterOK, false);
    }

    private void DecorateCharacterOK(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PopupManager.instance.ShowOnebuttonPopup(string.Empty, 
                                                 TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Ok_Customize"), 
                TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Ok"),
                delegate() 
                { 
                    // Marks the change as confirmed before leaving, so that OnExitWindow does not
                    // revert the look that was just saved.
                    _requestChangeCustomize = true;
                    OnClickBackButton();
                } 
                );            
    }

    public void OnOrientationChanged()
    {
        if( RotationManager.Instance.isLandscape == true )
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_LBOX_INFO_POS_X, DEFINE.CUSTOMIZE_LBOX_INFO_POS_Y );
            _backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_LBOX_BACK_POS_X, DEFINE.CUSTOMIZE_LBOX_BACK_POS_Y );
            _customizeObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_LBOX_CHAR_POS_X, DEFINE.CUSTOMIZE_LBOX_CHAR_POS_Y );
            _zoomBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_LBOX_ZOOM_POS_X, DEFINE.CUSTOMIZE_LBOX_ZOOM_POS_Y );
            previewRectObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_LBOX_RECT_POS_X, DEFINE.CUSTOMIZE_LBOX_RECT_POS_Y );
            // In landscape the buy popup backdrop covers the right half: half the UI width, full
            // height, centred at x = width/4. For example, a width of 1280 gives a 640-wide
            // backdrop at x = 320.
            _popupBuyBackGroundObj.GetComponent<UISprite>().width = RotationManager.Instance.uirootWidth/2;
            _popupBuyBackGroundObj.GetComponent<UISprite>().height = RotationManager.Instance.uirootHeight;
            Transform t = _popupBuyBackGroundObj.transform;
            var pos = new Vector3(RotationManager.Instance.uirootWidth/4, 0f, 0f);
            _popupBuyWindowObj.transform.localPosition = pos;
            t.localPosition = pos;
        }
        else
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_PBOX_INFO_POS_X, DEFINE.CUSTOMIZE_PBOX_INFO_POS_Y );
            _customizeObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_PBOX_CHAR_POS_X, DEFINE.CUSTOMIZE_PBOX_CHAR_POS_Y );
            _backBtnObj.transform.localPosition =RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_PBOX_BACK_POS_X, DEFINE.CUSTOMIZE_PBOX_BACK_POS_Y );
            _zoomBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_PBOX_ZOOM_POS_X, DEFINE.CUSTOMIZE_PBOX_ZOOM_POS_Y );
            previewRectObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( DEFINE.CUSTOMIZE_PBOX_RECT_POS_X, DEFINE.CUSTOMIZE_PBOX_RECT_POS_Y );
            // In portrait the backdrop covers the lower half: full width, half height, centred at
            // y = -height/4.
            _popupBuyBackGroundObj.GetComponent<UISprite>().width = RotationManager.Instance.uirootWidth;
            _popupBuyBackGroundObj.GetComponent<UISprite>().height = RotationManager.Instance.uirootHeight/2;
            Transform t = _popupBuyBackGroundObj.transform;
            var pos = new Vector3(0f, -(RotationManager.Instance.uirootHeight/4), 0f);
            _popupBuyWindowObj.transform.localPosition = pos;
            t.localPosition = pos;
        }
        // Turning the panel off and on makes its components run their disable and enable handlers
        // after the move.
        _customizeObj.SetActive(false);
        _customizeObj.SetActive(true);
        // Snaps the camera to the pose for the new orientation while keeping the current zoom
        // state.
        SetTargetTrans( _zoomIn, true );
    }
}
