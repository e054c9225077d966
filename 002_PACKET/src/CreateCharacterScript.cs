/*
 * Drives the character-creation screen: it spawns one preview actor per class, shows only the
 * chosen one, renders it through a preview camera into a UI texture, and sends a create-character
 * packet with the typed name. Start must run CreateCharacters before InitPreview, because the
 * preview camera is placed from the first actor. The selected class is held in SelectClass, and
 * its value minus one indexes both actorControllers and the default character data list. Zoom
 * buttons and category clicks only change target values, which Update eases the camera toward each
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class CreateCharacterScript : MonoBehaviour
{
    /// <summary>
    /// Number of selectable classes; slot i holds class value i + 1, so the class values used here
    /// run from 1 to 4.
    /// </summary>
    private const int CHARACTER_MAX_COUNT = 4;
    /// <summary>
    /// Fraction per second used by Update's easing; at 60 frames per second each frame closes 12/60
    /// = 20% of the remaining gap.
    /// </summary>
    private const float LERP_SPEED = 12f;

    public CharacterClassType SelectClass = CharacterClassType.WARRIOR;
    public UIInput CharacterNameInput;
    public UI_CheckBoxGroup CheckBoxGroup;
    public ActorController[] actorControllers = new ActorController[CHARACTER_MAX_COUNT];

    private Camera previewCamera;
    private UITexture previewTexture;
    private RenderTexture renderTexture;

    //HACK : 왠지 모를 이유로 여기에 있어야지 작동함
    public HairType hair;
    public HairColor color;
    public EyesColor eyes;
    public HeadType head;

    /// <summary>
    /// Targets are written by InitPreview and the zoom handlers and are read only by Update.
    /// </summary>
    private Vector3 _targetPosition;
    private float _targetOrthographicSize;
    /// <summary>
    /// Tracks the zoom state so the zoom-in and zoom-out offsets are added and removed in pairs,
    /// and the target returns to where it started.
    /// </summary>
    private bool _zoomIn = false;
    private GameObject _zoomInObject;
    private GameObject _zoomOutObject;

    private bool previewInitialized = false;


    // ----------------------------------------------------------
    void Start()
    {
        // Ticks the checkbox for SelectClass using the same class-minus-one index, so a class
        // value of 1 ticks box 0.
        CheckBoxGroup.SetCheckBoxState((int)SelectClass - 1, true);

        CreateCharacters();
        InitPreview();
    }

    void Update()
    {
        // Lerp clamps its factor to 1, so a frame longer than 1/12 second snaps the camera
        // straight to the target.
        previewCamera.transform.position = Vector3.Lerp(previewCamera.transform.position,
                                                        _targetPosition,
                                                        Time.deltaTime * LERP_SPEED);
        previewCamera.orthographicSize = Mathf.Lerp(previewCamera.orthographicSize,
                                                    _targetOrthographicSize,
                                                    Time.deltaTime * LERP_SPEED);

    }

    void InitPreview()
    {
        if (previewCamera == null)
            previewCamera = transform.Find("Preview/PreviewCamera").GetComponent<Camera>();
        if (previewTexture == null)
            previewTexture = transform.Find("Preview/PreviewTexture").GetComponent<UITexture>();

        if (renderTexture == null)
        {
            // One 512x512 target with a 24-bit depth buffer and 4x anti-aliasing, shared by the
            // camera's output and the UI texture that displays it.
            renderTexture = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
            renderTexture.antiAliasing = 4;
        }

        if (_zoomInObject == null)
            _zoomInObject = transform.Find("Anchor_Bottom/Button_Zoom").gameObject;

        if (_zoomOutObject == null)
            _zoomOutObject = transform.Find("Anchor_Bottom/Button_Out").gameObject;

        // Init Preview
        if ((previewCamera != null) && (previewTexture != null))
        {
            previewCamera.targetTexture = renderTexture;
            previewTexture.mainTexture = renderTexture;

            // Guards the drag subscription and the camera placement, so a repeated InitPreview
            // call only rebinds the texture and does not add a second drag handler.
            if (previewInitialized == false)
            {
                UIEventListener.Get(previewTexture.gameObject).onDrag += OnDragPreview;

                //초기 셋팅 : 180도 틀어져있는 상태
                previewCamera.transform.position = actorControllers[0].transform.position;
                // Offsets and turns the camera from the first actor's position; every actor is set
                // to local position zero, so this frames whichever one is shown.
                previewCamera.transform.Translate(UIProperty.PreviewCameraTranslate);
                previewCamera.transform.Rotate(UIProperty.PreviewCameraRotate);

                previewInitialized = true;


                // Captures the resting pose as the easing target, so Update holds the camera still
                // until a zoom changes it.
                _targetPosition = previewCamera.transform.position;
                _targetOrthographicSize = previewCamera.orthographicSize;

                _zoomIn = false;
            }
        }
    }

    // ----------------------------------------------------------
    void CreateCharacters()
    {
        // Rebuilds the default character data list from scratch, so entries from an earlier visit
        // are gone before OnCreateCharacter indexes it.
        GameManager.instance.playerData.defaultCharacterDataList.Clear();
        GameManager.instance.playerData.InitDefaultCharacterDatas();

        for (int i = 0; i < CHARACTER_MAX_COUNT; ++i)
        {
            // Creates a simulated ally actor for class i + 1 with an empty name, its AI turned off
            // and an idle animation playing; only slot 0 stays visible.
            PlayerActor actor = PlayerActor.CreatePreset((int)TeamID.ALLY, (CharacterClassType)(i + 1), string.Empty, CharacterControllerType.SIMULATE);
            actor.transform.localPosition = Vector3.zero;
            actor.transform.localRotation = Quaternion.identity;
            actor.actorAi.DeactiveAI(true);
            actor.actorController.SetAnimation(ActionKind.IDLE, 0);

            actorControllers[i] = actor.actorController;

            if (i > 0)
                actorControllers[i].gameObject.SetActive(false);
        }

        ShowSelectedCharacter(0);
    }

    void ShowSelectedCharacter(int index)
    {
        // Index 0 maps to class value 1, matching CreateCharacters.
        SelectClass = (CharacterClassType)(index + 1);

        // Hides every actor first so that exactly one is shown, whatever was visible before.
        for (int i = 0; i < CHARACTER_MAX_COUNT; ++i)
            actorControllers[i].gameObject.SetActive(false);

        actorControllers[index].transform.rotation = Quaternion.identity;
        actorControllers[index].transform.Rotate(0, 0, 0);
        // Resets the rotation to undo any drag turning, then plays the creation idle animation
        // with a 0.1 blend.
        actorControllers[index].SetAnimation(ActionKind.IDLE_CREATE, 0, 0.1f);
        actorControllers[index].gameObject.SetActive(true);

        //HACK : 코드 순서가 꼬이면 잘못된 헤어가 출력이 되므로..
        if (color != null)
            color.Init();
        if (hair != null)
            hair.Init();
        if (eyes != null)
            eyes.Init();
        if (head != null)
            head.Init();
    }

    // ----------------------------------------------------------
    //  UI Button Event
    void OnCreateCharacter()
    {
        // A null or empty name does nothing, so no packet is sent.
        if (string.IsNullOrEmpty(CharacterNameInput.value) == false)
        {
            //패킷 보내기 전. 패킷 보낸 이후는 값비교로.
            if (GameManager.instance.sentCreateCharacterPacket)
                return;

            // The flag is set before sending so repeated clicks are ignored; CreateCharacterOK
            // clears it when it leaves for the village.
            GameManager.instance.sentCreateCharacterPacket = true;

            // Writes the typed name into the default data for the selected class and sends that
            // entry.
            GameManager.instance.playerData.defaultCharacterDataList[(int)SelectClass - 1].name = CharacterNameInput.value;
            CreateCharacter(GameManager.instance.playerData.defaultCharacterDataList[(int)SelectClass - 1]);
        }
    }

    void OnChangeCharacter(GameObject obj)
    {
        // Maps button object names to slots 0 to 3; any other name leaves the selection unchanged.
        if (obj.name == "Button_Worrior")
            ShowSelectedCharacter(0);
        else if (obj.name == "Button_Archer")
            ShowSelectedCharacter(1);
        else if (obj.name == "Button_Cleric")
            ShowSelectedCharacter(2);
        else if (obj.name == "Button_Sorceress")
            ShowSelectedCharacter(3);
    }

    void OnDragPreview(GameObject go, Vector2 delta)
    {
        // Turns the shown actor about its vertical axis against the horizontal drag, one degree
        // per unit, so a drag of 10 to the right turns it by -10 degrees.
        actorControllers[(int)SelectClass - 1].transform.Rotate(0, -delta.x, 0);
    }

    // ----------------------------------------------------------
    public void CreateCharacterOK(object req, ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        // The handler receives the packet that was sent, so its response field carries the created
        // character.
        PktCreateCharacter retPacket = (PktCreateCharacter)req;
        GameManager.instance.playerData.AddCharacterData(retPacket.response);
        // The reply names the new character's starting gear by key only; the account is read again so the inventory holds it.
        GameManager.instance.playerData.LoadPlayer();

        // Refreshes quest progress now that the new character data has been added.
        TableManager.instance.GetTable<QuestTable>().UpdateQuestProcess(false);



        // This runs only outside the village scene: it selects the new character, makes it leader
        // when not in selection mode, clears the sent flag and switches to village mode.
        if (SceneManager.GetActiveScene().name != VillageModeController.SCENE_NAME)
        {
            if (GameManager.instance.isCharacterSelectionMode == false)
            {
                //첫 캐릭터 생성이라면 리더는 로그인에서 설정되지 않았으니 설정해준다.
                //캐릭터 생성 횟수를 record에 제공해야만 이 조건의 참/거짓을 가릴 수 있다.
                GameManager.instance.playerData.leaderCharacterGuid = retPacket.response.GUID;
            }
            GameManager.instance.playerData.selectedCharacterGuid = retPacket.response.GUID;

            GameManager.instance.sentCreateCharacterPacket = false;
            GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
        }
    }

    public void CreateCharacter(CharacterData data)
    {
        // Wraps the data in a packet and shows a loading indicator keyed by that packet;
        // CreateCharacterOK hides it with the same object.
        PktCreateCharacter packet = new PktCreateCharacter(data);
        
        ApiClient api = ApiClient.instance;
        // When no ApiClient exists, nothing is sent and no indicator is shown.
        if (api)
        {
            Overlay.instance.ActivateLoadingIndicatorReq(packet);
            api.SendPacket(packet, new ApiClient.OnRecvHandler(CreateCharacterOK), false);
        }
    }

    public System.Collections.IEnumerator onError(object req, ApiClient client)
    {
        yield break;
    }

    void OnCategoryClick(GameObject obj)
    {
        // The Character and Name tabs zoom out; the hair, hair colour, head and eye colour tabs
        // zoom in; any other name does nothing.
        switch (obj.name)
        {
            case "Character":
                OnZoomOut();
                break;
            case "Hair":
            case "HairColor":
            case "Head":
            case "EyeColor":
                OnZoomIn();
                break;
            case "Name":
                OnZoomOut();
                break;
        }
    }

    void OnExit()
    {
    }

    public void OnReturnCharacterRoom()
    {
        GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
    }

    // ----------------------------------------------------------
    public void OnZoomIn()
    {
        if (_zoomIn == true) return;
        // Shifts the target rather than the camera, and Update eases toward it; an orthographic
        // size of 0.6 gives the close view, against 2 when zoomed out.
        _targetPosition += UIProperty.CCPreviewCameraTranslate;
        _targetOrthographicSize = 0.6f;
        _zoomIn = true;

        // Swaps the buttons so that only the opposite zoom action is offered.
        _zoomInObject.SetActive(false);
        _zoomOutObject.SetActive(true);
    }

    public void OnZoomOut()
    {
        if (_zoomIn == false) return;
        // Removes the offset added by OnZoomIn, which restores the earlier target position.
        _targetPosition += -UIProperty.CCPreviewCameraTranslate;
        _targetOrthographicSize = 2;
        _zoomIn = false;

        _zoomInObject.SetActive(true);
        _zoomOutObject.SetActive(false);
    }

} // the end of class  CreateCharacterScript
