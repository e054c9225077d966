/*
 * Runs the character customization window. On entry it loads the selected character's data, dims
 * the scene lighting and moves that character's actor to a fixed preview spot, where a smoothly
 * easing camera frames it. Toggle groups pick a hair style, hair colour and eye colour by index.
 * The character's current look, read from the customizing table, is both the starting selection
 * and the point that cancel returns to. Confirming sends those choices as table ids in a decorate
 * packet, and only a successful reply lets the window close without falling back to the originals.
 * Leaving puts the actor back where it was and restores the lights and the village HUD.
 */
using UnityEngine;
using System.Collections;
using System.Text;


[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCustomize)]
public class WindowCustomize : BaseMainWindow
{
    private UITexture directingTextureUi;

    private Transform _cameraTransform;
    private Camera _camera;

    private CharacterData _characterData;

    private bool _isStartingCustomizeScene = false;

    private CharacterClassType selectedClass;

    public GameObject previewRectObject;

    /// <summary>
    /// Targets that Update eases the preview camera toward each frame; only OnZoomIn and OnZoomOut
    /// set them.
    /// </summary>
    private Vector3 _targetPosition;
    private Quaternion _targetRotation;
    private float _targetFOV;

    /// <summary>
    /// True while the camera targets the zoomed framing; both zoom methods return early when it
    /// already matches, so it must hold the opposite value for a target change to take effect.
    /// </summary>
    private bool _zoomIn;

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CUSTOMIZE;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
    }

    [Header("CustomizeBox")]
    public GameObject customizeBoxTap;
    public UIButton customizeOKButton;
    public UIButton customizeCancelButton;

    [Header("Hair")]
    public UIToggle[] hairToggleButton;
    public UISprite[] hairSprite;
    private int _selectHairIndex;

    [Header("Hair Color")]
    public UIToggle[] hairColorToggleButton;
    public UISprite[] hairColorSprite;
    private int _selectHairColorIndex;

    [Header("Eye Color")]
    public UIToggle[] eyeColorToggleButton;
    public UISprite[] eyeColorSprite;
    /// <summary>
    /// Eye index starts at 1 and the hair indices at 0; RefreshCustomizeInfo overwrites each only
    /// when a table row matches the character's current value.
    /// </summary>
    private int _selectEyeIndex = 1;

    private UIScrollView hairColorScrollView;
    private UIScrollView eyeColorScrollView;

    private GameObject zoomInObject;
    private GameObject zoomOutObject;

    //Decorate
    private int _origHairIndex;
    /// <summary>
    /// Together with _origHairIndex, the look read from the table on entry; CancelCustomize
    /// reapplies these when the window is left without a confirmed change.
    /// </summary>
    private int _origHairColorIndex;
    private int _origEyeIndex;

    /// <summary>
    /// Set only after the server accepts the decorate packet; OnExitWindow checks it to decide
    /// whether to restore the original look, and OnEnterWindow clears it.
    /// </summary>
    private bool _requestChangeCustomize;

    private StringBuilder cachedString = new StringBuilder();

    /// <summary>
    /// Where the preview actor is placed, and also added to both camera targets so the framing
    /// stays relative to the actor.
    /// </summary>
    private Vector3 _rootOffset = new Vector3(-400f, 0, 0f);

    //Preview Character
    private ActorController _actorController;
    private bool _showPreview;
    /// <summary>
    /// The actor's state before previewing, saved by ShowCharacter and written back by
    /// HideSelectedCharacter; _showPreview tells whether it is valid.
    /// </summary>
    private Transform _prevTransform;
    private bool _prevActive;
    private Vector3 _prevPosition;
    private Quaternion _prevRotation;
    private UnityEngine.NavMeshAgent _prevNavMeshAgent;

    private Vector3 _prevLookAt;

    /// <summary>
    /// mainClassType minus one; divided by four to choose the hair atlas.
    /// </summary>
    private int _selectedMainClassButton;

    /// <summary>
    /// Child lookups run only when a field is still unassigned; the scroll views come from the
    /// parents of the first toggle in each colour array, so those arrays must not be empty.
    /// </summary>
    void Awake()
    {
        if (directingTextureUi == null)
        {
            directingTextureUi = transform.Find("Texture").GetComponent<UITexture>();
        }

        if (_cameraTransform == null)
        {
            _cameraTransform = transform.Find("Camera3D");
        }

        if (_camera == null)
        {
            _camera = _cameraTransform.GetComponent<Camera>();
        }

		hairColorScrollView = hairColorToggleButton [0].GetComponentInParent<UIScrollView> ();
		eyeColorScrollView = eyeColorToggleButton [0].GetComponentInParent<UIScrollView> ();

        if (zoomInObject == null)
        {
            zoomInObject = transform.Find("ZoomButton/Zoom").gameObject;
        }

        if (zoomOutObject == null)
        {
            zoomOutObject = transform.Find("ZoomButton/Out").gameObject;
        }

        _isStartingCustomizeScene = false;
    }

    void Start()
    {
        UIEventListener.Get(previewRectObject).onDrag += OnDragPreview;

        InitCustommizeTap();
    }

    public override void Close()
    {
    }

    /// <summary>
    /// Rereads the selected character on each enter and resume, so the class and data follow the
    /// current player selection.
    /// </summary>
    void InitWindow()
    {
        _characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        selectedClass = _characterData.classType;

        StaticFunction.SetMainMenuButtonGroup(false);
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // InitWindow must run first, because RefreshCustomizeInfo, started from
        // StartCustomizScene, and ShowCharacter both read _characterData.
        InitWindow();

        StartCustomizScene();
        ShowCharacter();
        _requestChangeCustomize = false;
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        InitWindow();
    }

    public override void OnExitWindow()
    {
        // Unless a decorate request succeeded, the look goes back to the indices read on entry.
        if (!_requestChangeCustomize)
        {
            CancelCustomize();
        }

        ShowHelmet(true);
        // HideSelectedCharacter returns early once _isStartingCustomizeScene is false, so it has
        // to run before EndCustomizScene clears that flag.
        HideSelectedCharacter();
        EndCustomizScene();
        StaticFunction.SetMainMenuButtonGroup(true);
    }

    public override void OnClickBackButton()
    {
        TryToPopWindow();

        // When this window was opened from character select, that window is reinitialised with its
        // pending next window and shown again after this one is popped.
        if (preActiveWindow == typeof(WindowCharacterSelect))
        {
            WindowCharacterSelect window = WindowManager.instance.GetWindow<WindowCharacterSelect>();
            window.Init(window.nextWindow);
            window.SetWindowActive(true);
        }
    }

    void Update()
    {
        // Each frame covers a share of the remaining gap equal to deltaTime times 12; at 60 fps
        // that is 0.2, about a fifth of the distance, giving an ease-out. A frame longer than 1/12
        // s reaches the target outright because Lerp clamps.
        _cameraTransform.position = Vector3.Lerp(_cameraTransform.position, _targetPosition, Time.deltaTime * 12f);
        _cameraTransform.rotation = Quaternion.Lerp(_cameraTransform.rotation, _targetRotation, Time.deltaTime * 12f);
        _camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, _targetFOV, Time.deltaTime * 12f);

        if (_isStartingCustomizeScene)
        {
            // While the scene is active, the previewed actor is pinned at _rootOffset every frame,
            // which overrides any other movement of it.
            if (_showPreview && _prevTransform)
            {
                _prevTransform.position = _rootOffset;
            }
        }
    }

    public void StartCustomizScene()
    {
        _isStartingCustomizeScene = true;

        RenderSettings.ambientLight = new Color(144f / 255, 121f / 255, 139f / 255);
		RenderSettings.ambientIntensity = 0.45f;

        // Every light under the 3D camera, inactive ones included, is switched off while
        // customizing; EndCustomizScene switches them all back on.
        foreach (Light lie in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            lie.enabled = false;
        }

        _camera.depth = -1;
        InitPreview();

        directingTextureUi.gameObject.SetActive(false);

        VillageHud.instance.ShowUI(false);
    }

    void InitPreview()
    {
        // Setting _zoomIn to true first lets OnZoomOut's guard pass, so the zoomed-out targets and
        // button states are always set on entry.
        _zoomIn = true;
        OnClickZoomOut();
        ShowHelmet(false);

        // The coroutine has no yield before its end, so started here it runs to completion within
        // this call.
        GameManager.instance.StartCoroutine(RefreshCustomizeInfo());
    }

    void OnDragPreview(GameObject go, Vector2 delta)
    {
        // Dragging across the preview turns the actor about its vertical axis; a drag of 30 pixels
        // to the right rotates it by -30 degrees.
        if (_actorController != null)
        {
            _actorController.transform.Rotate(0f, -delta.x, 0f);
        }
    }

    public void EndCustomizScene()
    {
        RenderSettings.ambientLight = new Color(135f / 255, 106f / 255, 106f / 255);
        RenderSettings.ambientIntensity = 0.7f;

        foreach (Light lie in CameraController.camera3d.GetComponentsInChildren<Light>(true))
        {
            lie.enabled = true;
        }

        VillageHud.instance.ShowUI(true);

        _isStartingCustomizeScene = false;
    }

    private void ShowCharacter()
    {
        // Guarded so a second entry does not overwrite the saved state with the already moved
        // pose.
        if (_showPreview)
        {
            return;
        }

        // Looks the actor up by the selected character's guid; when none is found nothing is
        // previewed and _actorController keeps its earlier value.
        PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _characterData.guid);

        if (actor != null)
        {
            _showPreview = true;

            _prevTransform = actor.transform;
            _prevActive = actor.actorController.gameObject.activeSelf;
            _prevPosition = actor.transform.position;
            _prevRotation = actor.transform.rotation;
            _prevNavMeshAgent = actor.actorController.navMeshAgent;
            // The navigation agent is turned off before the actor is moved to the preview spot,
            // and HideSelectedCharacter turns it back on.
            _prevNavMeshAgent.enabled = false;

            var mainActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (mainActor != null)
            {
                // The player-controlled actor's position is kept as the point the 3D camera looks
                // at after the preview ends.
                _prevLookAt = mainActor.transform.position;
            }

            actor.actorController.gameObject.SetActive(true);
            actor.transform.position = _rootOffset;
            actor.transform.rotation = Quaternion.identity;
            actor.transform.Rotate(0f, 0f, 0f);
            actor.actorController.SetAnimation(ActionKind.IDLE_CREATE, 0, 0.1f);

            _actorController = actor.actorController;
        }
    }

    private void HideSelectedCharacter()
    {
        if (!_isStartingCustomizeScene)
        {
            return;
        }

        // Also returns when no preview state was saved or the saved transform has been destroyed,
        // which the Unity null check on _prevTransform catches.
        if (!_showPreview || !_prevTransform)
        {
            return;
        }

        PlayerActor actor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _characterData.guid);

        if (actor != null)
        {
            actor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f);
        }

        // Restores the position, rotation, agent and active state captured by ShowCharacter, then
        // clears the saved references so a later ShowCharacter can capture afresh.
        _prevTransform.position = _prevPosition;
        _prevTransform.rotation = _prevRotation;
        _prevNavMeshAgent.enabled = true;

        CameraController.camera3d.SetCharacterPreviewOff(_prevLookAt);

        _prevTransform.gameObject.SetActive(_prevActive);

        _showPreview = false;

        _prevTransform = null;
        _prevNavMeshAgent = null;
    }

    private IEnumerator RefreshCustomizeInfo()
    {
        CharacterCreateData createData = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(_characterData.classType);

        _selectedMainClassButton = (int)_characterData.mainClassType - 1;

        // Turns off the toggle of the previous selection before the indices are rebuilt from the
        // table.
        hairToggleButton[_selectHairIndex].Set(false);

        // The character's own hair, hair colour and eye colour are both the selection and what
        // cancel goes back to; a kind that no row of the class matches keeps its earlier index.
        foreach (CharacterCustomizingData data in TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(_characterData.classType))
        {
            Color color;
            if (data.type == CustomizingType.HairStyle && data.hairPrefab == _characterData.hairPrefab)
            {
                _origHairIndex = _selectHairIndex = data.index;
            }
            else if (data.type == CustomizingType.HairColor && ColorUtility.TryParseHtmlString(data.hairColor[0], out color) && color == _characterData.hairColor1)
            {
                _origHairColorIndex = _selectHairColorIndex = data.index;
            }
            else if (data.type == CustomizingType.EyesColor && ColorUtility.TryParseHtmlString(data.eyeColor, out color) && color == _characterData.eyeColor)
            {
                _origEyeIndex = _selectEyeIndex = data.index;
            }
        }

        UIAtlas hairAtlas = null;

        cachedString.Remove(0, cachedString.Length);
        // Example: a mainClassType of 6 gives index 5, and 5 / 4 is 1 in integer division, so the
        // path becomes UI/UIAtlas/CustomizeHair1Atlas.
        cachedString.AppendFormat("CustomizeHair{0}Atlas", _selectedMainClassButton / 4);
		string path = string.Format("UI/UIAtlas/{0}", cachedString.ToString());

		GameObject atlasObject = jRes.LoadData_UI<GameObject>(path);
		
		if(atlasObject!=null)
        {
			hairAtlas = atlasObject.GetComponent<UIAtlas>();
		}

        // If the atlas does not load, the hair sprites keep their current atlas.
        if (hairAtlas != null)
        {
            for (int i = 0; i < hairSprite.Length; i++)
            {
                hairSprite[i].atlas = hairAtlas;
            }
        }

        hairToggleButton[_selectHairIndex].value = true;
        hairColorToggleButton[_selectHairColorIndex].value = true;
        eyeColorToggleButton[_selectEyeIndex].value = true;

        // Each colour list scrolls to its start when the selection is among the first three
        // entries, and to its end otherwise; index 4, for instance, shows the end of the list.
        hairColorScrollView.SetDragAmount(_selectHairColorIndex <= 2 ? 0f : 1f, 0f, false);
        eyeColorScrollView.SetDragAmount(_selectEyeIndex <= 2 ? 0f : 1f, 0f, false);

        yield break;
    }

    private void InitCustommizeTap()
    {

        // Hair has three toggles and each colour group has five.
        InitCommonCustommize(hairToggleButton, OnClickHairToggleButton, 3);
        InitCommonCustommize(hairColorToggleButton, OnClickHairColorToggleButton, 5);
        InitCommonCustommize(eyeColorToggleButton, OnClickEyeColorToggleButton, 5);

        EventDelegate.Set(customizeOKButton.onClick, OnClickCustomizeOkButton);
        EventDelegate.Set(customizeCancelButton.onClick, OnClickCustomizeCancelButton);
    }

    private void OnClickCustomizeOkButton()
    {
        // No confirmation is offered while GameManager reports a create character packet as sent.
        if (GameManager.instance.sentCreateCharacterPacket)
        {
            return;
        }

        PopupManager.instance.ShowTwobuttonPopup(
			TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Popup_YesNo_Customize"), 
			TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Common_Yes"), () =>
        {
            // Only the Yes button sends the request; No closes the popup with no action.
            DecorateCharacter(_characterData);
        },
		TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Common_No"), null);
    }

    private void OnClickCustomizeCancelButton()
    {
        // Cancelling goes through the regular back handling, so OnExitWindow restores the original
        // look because no request succeeded.
        OnZoomOut();
        ShowHelmet(true);
        StaticFunction.ProcessBackButton();
    }

    void OnClickHairToggleButton(int number, bool isOn)
    {
        // Handlers act only on the on event, so a toggle being switched off leaves the selection
        // alone.
        if (isOn)
        {
            _selectHairIndex = number;
            SetHair(_selectHairIndex);
            // The current hair colour is applied again after a style change.
            SetHairColor(_selectHairColorIndex);
        }
    }

    void SetHair(int index)
    {
    }

    private void OnClickHairColorToggleButton(int number, bool isOn)
    {
        if (isOn)
        {
            _selectHairColorIndex = number;
            SetHairColor(_selectHairColorIndex);
        }
    }

    public void SetHairColor(int number)
    {
    }

    void OnClickEyeColorToggleButton(int number, bool isOn)
    {
        if (isOn)
        {
            _selectEyeIndex = number;
            SetEyeColor(_selectEyeIndex);
        }
    }

    void SetEyeColor(int number)
    {
    }

    void CancelCustomize()
    {
        // Reapplies the indices read from the table on entry, in the same order as the individual
        // toggle handlers.
        SetHair(_origHairIndex);
        SetHairColor(_origHairColorIndex);
        SetEyeColor(_origEyeIndex);
    }

    public void OnClickZoomIn()
    {
        OnZoomIn();

        // Only the button for the opposite zoom is shown.
        zoomInObject.SetActive(false);
        zoomOutObject.SetActive(true);
    }

    public void OnClickZoomOut()
    {
        OnZoomOut();

        zoomInObject.SetActive(true);
        zoomOutObject.SetActive(false);
    }

    void InitCommonCustommize(UIToggle[] toggles, System.Action<int, bool> callback, int count)
    {
        // Each handler passes its fixed index and the toggle's current value. A count of 3 binds
        // the first three toggles and any other count binds five, so each array needs at least
        // that many entries.
        EventDelegate.Set(toggles[0].onChange, () =>
        {
            callback(0, toggles[0].value);
        });
        EventDelegate.Set(toggles[1].onChange, () =>
        {
            callback(1, toggles[1].value);
        });
        EventDelegate.Set(toggles[2].onChange, () =>
        {
            callback(2, toggles[2].value);
        });
        if (count == 3) {
            return;
        }

        EventDelegate.Set(toggles[3].onChange, () =>
        {
            callback(3, toggles[3].value);
        });
        EventDelegate.Set(toggles[4].onChange, () =>
        {
            callback(4, toggles[4].value);
        });
    }

    public void OnZoomIn()
    {
        if (_zoomIn)
        {
            return;
        }

        _targetPosition = UIProperty.CCPreviewCameraZoomPosition + _rootOffset;
        _targetRotation = Quaternion.Euler(UIProperty.CCPreviewCameraZoomRotation);
        // Example: with uirootHeight 1080, the field of view is the zoom FOV plus (1080 - 720) /
        // 20 = 18; at 720 nothing is added, and below 720 it shrinks.
        _targetFOV = UIProperty.CCPreviewCameraZoomFOV + (RotationManager.Instance.uirootHeight - 720) / 20f;
        _zoomIn = true;
    }

    public void OnZoomOut()
    {
        if (!_zoomIn)
        {
            return;
        }

        _targetPosition = UIProperty.CCPreviewCameraPosition + _rootOffset;
        _targetRotation = Quaternion.Euler(UIProperty.CCPreviewCameraRotation);
        _targetFOV = UIProperty.CCPreviewCameraFOV + (RotationManager.Instance.uirootHeight - 720) / 20f;
        _zoomIn = false;
    }

    private void ShowHelmet(bool show)
    {
        if (_characterData != null)
        {
            // Does nothing until InitWindow has loaded character data.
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

        ApiClient client = ApiClient.instance;

        // With no ApiClient instance, the request is not sent and no loading indicator appears.
        if (client)
        {
            // The loading indicator is keyed by this packet; DecorateCharacterOK releases it with
            // the same object before any other check.
            Overlay.instance.ActivateLoadingIndicatorReq(pkt);
            client.SendPacket(pkt, DecorateCharacterOK, false);
        }
    }



    void DecorateCharacterOK(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // A refused look (a locked one) shows no success and the window stays open.
        PktDecorateCharacter pkt = (PktDecorateCharacter)req;
        if (pkt.IsError())
        {
            return;
        }
        PopupManager.instance.ShowOnebuttonPopup(string.Empty,
		TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Popup_Ok_Customize"), 
		TableManager.instance.GetTable<String2Table> ().GetStringData ("GameUI_Common_Ok"), () =>
        {
            // Set before leaving so that OnExitWindow keeps the new look instead of reverting it.
            _requestChangeCustomize = true;
            OnClickBackButton();
        });
    }
}
