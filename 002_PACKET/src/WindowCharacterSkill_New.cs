/*
 * Runs the character skill screen. It lists the selected character's class skills in a grid,
 * filtered by an active/utility tab, and opens detail popups. It previews a chosen skill by
 * spawning the character as a 3D actor and chaining its preview animations one after another.
 * Entering or resuming calls HideSelectedCharacter, InitWindow, StartCustomizScene and
 * ShowCharacter in that order, and exiting tears the actor and lighting back down. The popup
 * handlers, Update, OnClickPlayButton, PlaySkillnimation and the animation-complete callback share
 * the three _currentSelected* fields and _isPlayingSkill. Command hints come from a localized
 * string turned into icon objects laid over a label, and a skill reset runs through a confirmation
 * popup, a network request and OnRecvSkillReset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Every hierarchy path passed to transform.Find in Awake must exist under the prefab bound here,
/// or the lookup there throws.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterSkill_New)]
public class WindowCharacterSkill_New : BaseMainWindow
{
    // Popup
    private SkillInfoPopup			_baseSkillPopup;			// 기본 스킬 정보
    private SkillInfoPopup			_attributeSkillPopup;		// 특성 스킬 정보
    private SkillInfoPopup			_specialSkillPopup;		// 특수 스킬 정보
    private Transform				_learnSkillPopup;			// 스킬 습득 알림

    // 스킬 리스트 영역
    private UIScrollView			_skillScrollView;			// 스킬 스크롤 뷰
    private UIGrid					_skillGrid;					// 스킬 그리드
    private UILabel					_charLevelLabel;			// 캐릭터 레벨 라벨
    private UILabel					_skillPointLabel;			// 캐릭터 스킬 포인트 라벨
    /// <summary>
    /// Built only while the ACTIVE tab is shown; UpdateSkillList sets it to null after deleting the
    /// grid children, so a later CreateSkillSpecialListItem call builds a fresh item.
    /// </summary>
    private CharacterSpecialSkillListItem	_characterSpecialSkillItem;					// 스페셜 스킬 리스트 아이템
    /// <summary>
    /// Holds the base-skill rows in grid order, so UpdateAttributeSkillIcon can find a row by its
    /// base skill id; it is cleared on every rebuild.
    /// </summary>
    private List<CharacterSkillListItem> _characterSkillItemList = new List<CharacterSkillListItem>();				// 캐릭터 기본 스킬 리스트 아이템 목록

    // 캐릭터 정보
    private CharacterData			_characterData;

    // 탭영역 - 액티브 스킬/유틸리티 스킬
    private UI_CheckBoxGroup		_checkBoxGroup;				// 체크박스 그룹
    /// <summary>
    /// OnChangeSkillList compares against this value to decide whether the grid needs rebuilding;
    /// InitWindow resets it to ACTIVE.
    /// </summary>
    private SkillCategory			_currentSkillBoxCategory;	// 현재 스킬 카테고리 (액티브 / 유틸리티)

    // 비활성화될 영역
    private GameObject				_titleBoxObj;				// 탑 타이틀 오브젝트
    private GameObject				_leftInfoObj;				// 왼쪽 정보
    private GameObject				_rightInfoObj;				// 오른쪽 정보

    // 스킬 커맨드 영역
    private GameObject				_commandBoxObj1;			// 커맨드 박스 오브젝트1
    private GameObject				_commandBoxObj2;			// 커맨드 박스 오브젝트2
    private List<GameObject>		_commandObjList1 = new List<GameObject>();		// 커맨드 오브젝트 목록1
    private List<GameObject>		_commandObjList2 = new List<GameObject>();		// 커맨드 오브젝트 목록2

    // 스킬프리뷰
    private GameObject				_playButtonObj;				// 플레이버튼 오브젝트
    /// <summary>
    /// Taken before PlayerActor.Create in ShowCharacter and written back to the character data in
    /// HideSelectedCharacter.
    /// </summary>
    private ActorBody				_backupActorBody;			// 캐릭터 액터바디 백업
    private ActorController			_actorController;			// 캐릭터 액터콘트롤러
    /// <summary>
    /// Applied on spawn, on each popup selection and every idle frame in Update, together with a
    /// 180-degree yaw.
    /// </summary>
    private Vector3					_rootOffset = new Vector3(-400, 0, 0);		// 원래 있어야할 위치와의 차이값
    /// <summary>
    /// At most one of these three selection fields is non-null: each popup handler nulls the other
    /// two, and HideSelectedCharacter nulls all three.
    /// </summary>
    private BaseSkillTableData		_currentSelectedBaseSkillData;			// 현재 선택된 기본 스킬 데이터
    private AttributeSkillTableData _currentSelectedAttributeSkillData;		// 현재 선택된 특성 스킬 데이터
    private SpecialSkillData		_currentSelectedSpecialSkillData;		// 현재 선택된 스페셜 스킬 데이터
    /// <summary>
    /// Position within the selected skill's previewAniName list; it is reset to 0 when a chain
    /// starts and when it ends.
    /// </summary>
    private int						_currentPlayAniIndex;		// 캐릭터 액션 애니 인덱스
    /// <summary>
    /// While true, Update stops pinning the actor to _rootOffset and hides the play button, and
    /// OnClickPlayButton ignores clicks.
    /// </summary>
    private bool					_isPlayingSkill;			// 스킬 플레이중?

    // 3D 캠
    private Transform[]				_cameraTransform = null;	// 캠 씬의 트랜스폼 값
    /// <summary>
    /// Points at the window's own 3D camera, which SetTargetTrans moves onto one of the two scene
    /// anchors in _cameraTransform (0 for landscape, 1 for portrait).
    /// </summary>
    private Camera					_camera;					// 메인 카메라
    private float					_targetFOV;					// 메인 카메라 각도
    private Vector3 CSPreviewCameraPosition = new Vector3(-7.8f, 7.31f, 9.8f);
    private Vector3 CSPreviewCameraRotation = new Vector3(19.53f, -191.3f, 0);
    /// <summary>
    /// Base field of view; SetTargetTrans widens it by one degree for every 20 units of UI root
    /// height above 720.
    /// </summary>
    private float CSPreviewCameraFOV = 40.0f;

    // 스킬 초기화 영역
    private UILabel					_skillResetCount;			// 스킬초기화 개수
    /// <summary>
    /// Repositioned per orientation in OnOrientationChanged; its label child shows the reset item
    /// count.
    /// </summary>
    private GameObject				_resetBoxObj;				// 초기화 버튼 개체

    public override E_MAIN_WINDOW_ID GetMainWindowID() { return E_MAIN_WINDOW_ID.MW_CHARACTER_SKILL; }
    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup() { return E_MAIN_WINDOW_GROUP.WG_CHARACTER; }

    /// <summary>
    /// Caches child references by hierarchy path. A missing path makes Find return null, so the
    /// .gameObject or GetComponent access right after it throws. Each popup and command box is
    /// switched off here so the window opens with none showing.
    /// </summary>
    private void Awake()
    {
        // 비활성화될 3개영역 초기화
        if (_titleBoxObj == null)
        {
            _titleBoxObj = transform.Find("Window/TopTitleBox").gameObject;
        }

        if (_leftInfoObj == null)
        {
            _leftInfoObj = transform.Find("Window/LeftInfo").gameObject;
        }

        if (_rightInfoObj == null)
        {
            _rightInfoObj = transform.Find("Window/RightInfo").gameObject;
        }


        // 스킬 리스트 영역 컴포넌트 초기화
        if (_skillScrollView == null)
        {
            _skillScrollView = transform.Find("Window/RightInfo/Scroll View").GetComponent<UIScrollView>();
        }

        if (_skillGrid == null)
        {
            _skillGrid = transform.Find("Window/RightInfo/Scroll View/Grid").GetComponent<UIGrid>();
        }

        if (_charLevelLabel == null)
        {
            _charLevelLabel = transform.Find("Window/RightInfo/TopInfo/SKillPointInfo/LevelLabel").GetComponent<UILabel>();
        }

        if (_skillPointLabel == null)
        {
            _skillPointLabel = transform.Find("Window/RightInfo/TopInfo/SKillPointInfo/SkillPoint").GetComponent<UILabel>();
        }

        if (_baseSkillPopup == null)
        {
            _baseSkillPopup = transform.Find("Popup/PopUp_BaseSkill").GetComponent<SkillInfoPopup>();
            _baseSkillPopup.gameObject.SetActive(false);
        }

        if (_attributeSkillPopup == null)
        {
            _attributeSkillPopup = transform.Find("Popup/PopUp_AttributeSkill").GetComponent<SkillInfoPopup>();
            _attributeSkillPopup.gameObject.SetActive(false);
        }

        if (_specialSkillPopup == null)
        {
            _specialSkillPopup = transform.Find("Popup/PopUp_SpecialSkill").GetComponent<SkillInfoPopup>();
            _specialSkillPopup.gameObject.SetActive(false);
        }

        if (_learnSkillPopup == null)
        {
            _learnSkillPopup = transform.Find("Popup/PopUp_LearnSkill");
            _learnSkillPopup.gameObject.SetActive(false);
        }

        // 체크 박스 초기화
        if (_checkBoxGroup == null)
        {
            _checkBoxGroup = transform.Find("Window/RightInfo/CategoryBox").GetComponent<UI_CheckBoxGroup>();
            // From here on, every tab change on the checkbox group calls OnChangeSkillList.
            _checkBoxGroup.UpdateState = OnChangeSkillList;
        }

        // 스킬 커맨드 초기화
        if (_commandBoxObj1 == null)
        {
            _commandBoxObj1 = transform.Find("Window/LeftInfo/CommandBox1").gameObject;
            _commandBoxObj1.SetActive(false);
        }

        if (_commandBoxObj2 == null)
        {
            _commandBoxObj2 = transform.Find("Window/LeftInfo/CommandBox2").gameObject;
            _commandBoxObj2.SetActive(false);
        }

        // 프리뷰 플레이버튼 초기화
        if (_playButtonObj == null)
        {
            _playButtonObj = transform.Find("Window/LeftInfo/BtnPlay").gameObject;
        }

        if (_cameraTransform == null)
        {
            _cameraTransform = new Transform[2];
            // GameObject.Find searches the whole loaded scene rather than this window, so both
            // camera anchors must already exist in the scene when Awake runs.
            _cameraTransform[0] = GameObject.Find("Scene_Asset/CharacterCreateViwe/CharacterSkill/CameraPos").transform;
            _cameraTransform[1] = GameObject.Find("Scene_Asset/CharacterCreateViwe/CharacterSkill/CameraPos_POT").transform;
        }

        if (_camera == null)
        {
            _camera = transform.Find("Window/Camera3D").GetComponent<Camera>();
        }

        // 리셋 object
        if (_skillResetCount == null)
        {
            _skillResetCount = transform.Find("Window/ResetBox/ResetItem/Label").GetComponent<UILabel>();
        }

        if (_resetBoxObj == null)
        {
            _resetBoxObj = transform.Find("Window/ResetBox").gameObject;
        }

        // Runs last because SetTargetTrans reads both _camera and _cameraTransform, which are
        // assigned just above.
        SetTargetTrans();
    }

    private void SetTargetTrans()
    {
        int setIndex = 0;
        // Landscape uses anchor 0, any other orientation uses anchor 1.
        if (!RotationManager.Instance.isLandscape)
        {
            setIndex = 1;
        }

        _camera.transform.position = _cameraTransform[setIndex].position;
        _camera.transform.rotation = _cameraTransform[setIndex].rotation;
        // For example, a UI root height of 1280 gives 40 + (1280 - 720) / 20 = 68, while 720
        // leaves the base 40.
        _camera.fieldOfView = CSPreviewCameraFOV + ((RotationManager.Instance.uirootHeight - 720) / 20.0f);
    }

    private void OnEnable()
    {
        // Subscribes, then lays out once right away, so the window matches the current orientation
        // before any change event arrives; Awake has already cached every object this touches.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();

        // Adds a MonsterSpawnManager to this object only when no instance exists yet, then resets
        // whichever instance is current.
        if (null == MonsterSpawnManager.instance)
        {
            gameObject.AddComponent<MonsterSpawnManager>();
        }

        MonsterSpawnManager.instance.Reset();
    }

    private void OnDisable()
    {
        // Unsubscribes to match OnEnable, so a disabled window no longer repositions its objects.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;

        // Destroys the manager only if it sits on this object, so an instance living elsewhere is
        // left in place.
        if (null != gameObject.GetComponent<MonsterSpawnManager>())
        {
            GameObject.Destroy(gameObject.GetComponent<MonsterSpawnManager>());
        }
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // The order matters: HideSelectedCharacter first clears any actor left from before,
        // InitWindow loads _characterData, which ShowCharacter then needs to spawn the actor, and
        // StartCustomizScene sets the lighting and camera for the preview.
        HideSelectedCharacter();
        InitWindow();
        StartCustomizScene();
        ShowCharacter();
		StaticFunction.SetMainMenuButtonGroup(false);

        // 생성 후 캐릭터 선택 창까지 올 때 필요한 로딩 번들 다시 다운로드
        if (GameManager.IsUsingBundle())
        {
            WindowManager.instance.usedCharacterBundle = true;
        }
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // Same setup as OnEnterWindow but without marking the character bundle as used.
        HideSelectedCharacter();
        InitWindow();
        StartCustomizScene();
        ShowCharacter();
		StaticFunction.SetMainMenuButtonGroup(false);
    }

    public override void OnExitWindow()
    {
        // Closes the popups, restores the backed-up actor body, removes the preview actor, puts
        // back the scene lighting and shows the main menu buttons again.
        HideUtilWindows();
        HideSelectedCharacter();
        EndCustomizScene();
		StaticFunction.SetMainMenuButtonGroup(true);
    }

    public override bool HideUtilWindows(bool saveState = true, bool hideOnlyFirst = false)
    {
        // Checks the popups in a fixed order: learn, base, attribute, special. With hideOnlyFirst
        // it closes just the first open one and returns; otherwise it closes all of them. The
        // result is true when at least one popup was closed.
        bool ret = false;

        if (_learnSkillPopup.gameObject.activeSelf)
        {
            _learnSkillPopup.gameObject.SetActive(false);
            ret = true;
            if (hideOnlyFirst == true)
            {
                return true;
            }
        }

        if (_baseSkillPopup.gameObject.activeSelf)
        {
            _baseSkillPopup.gameObject.SetActive(false);
            ret = true;
            if (hideOnlyFirst == true)
            {
                return true;
            }
        }
        if (_attributeSkillPopup.gameObject.activeSelf)
        {
            _attributeSkillPopup.gameObject.SetActive(false);
            ret = true;
            if (hideOnlyFirst == true)
            {
                return true;
            }
        }
        if (_specialSkillPopup.gameObject.activeSelf)
        {
            _specialSkillPopup.gameObject.SetActive(false);
            ret = true;
            if (hideOnlyFirst == true)
            {
                return true;
            }
        }
        return ret;
    }

    public override void OnClickBackButton()
    {
        // A back press closes one popup at a time, then tries to pop a window, and only after that
        // returns to the character select window when that was the window before this one; if none
        // of these apply, nothing happens.
        if (HideUtilWindows(true, true))
        {
            return;
        }

        if (TryToPopWindow())
        {
            return;
        }

        if (preActiveWindow == typeof(WindowCharacterSelect))
        {
            WindowCharacterSelect w = WindowManager.instance.GetWindow<WindowCharacterSelect>();
            w.Init(w.nextWindow);
            w.SetWindowActive(true);
        }
    }

    private void Update()
    {
        // While no preview is playing, the actor is forced back to the offset position and facing
        // every frame.
        if (null != _actorController && _isPlayingSkill == false)
        {
            _actorController.transform.position = _rootOffset;
            _actorController.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        }

        if (null != _playButtonObj)
        {
            // The play button shows only when no preview runs and the selected skill has at least
            // one preview animation; the activeSelf check skips a redundant SetActive(true) each
            // frame.
            if (_isPlayingSkill == false &&
                ((null != _currentSelectedBaseSkillData && _currentSelectedBaseSkillData.previewAniName.Count > 0) ||
                 (null != _currentSelectedAttributeSkillData && _currentSelectedAttributeSkillData.previewAniName.Count > 0) ||
                 (null != _currentSelectedSpecialSkillData && _currentSelectedSpecialSkillData.previewAniName.Count > 0)))
            {
                if (_playButtonObj.activeSelf == false)
                {
                    _playButtonObj.SetActive(true);
                }
            }
            else
            {
                _playButtonObj.SetActive(false);
            }
        }
    }

    #region 3D 캠, 조명 설정
    public void StartCustomizScene()
    {
        // Sets the preview's own ambient color and intensity; EndCustomizScene writes a different
        // pair when leaving.
        RenderSettings.ambientLight = new Color(0.5647059f, 0.4745098f, 0.5450980f);
        RenderSettings.ambientIntensity = 0.45f;

        // 라이트 비활성화
        Light[] lights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
        // Passing true to GetComponentsInChildren also returns lights on inactive children, so
        // every light under the main 3D camera is switched off.
        for (int i = 0; i < lights.Length; ++i)
        {
            lights[i].enabled = false;
        }

        // 카메라 포지션 변경
        _camera.depth = -1;
        // Besides lowering the window camera's depth to -1, this snaps the camera to the anchor
        // for the current orientation.
        SetTargetTrans();
    }

    public void EndCustomizScene()
    {
        // Puts back the ambient values used outside this screen and turns the main camera's lights
        // on again, inactive children included.
        RenderSettings.ambientLight = new Color(0.5294118f, 0.41568628f, 0.41568628f);
        RenderSettings.ambientIntensity = 0.7f;

        // 라이트 활성화
        Light[] lights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
        for (int i = 0; i < lights.Length; ++i)
        {
            lights[i].enabled = true;
        }
    }
    #endregion

    #region 캐릭터 숨김/보임
    private void ShowCharacter()
    {
        // Saved before PlayerActor.Create so HideSelectedCharacter can write it back to the
        // character data later.
        _backupActorBody = _characterData.GetActorBody();
        PlayerActor actor = PlayerActor.Create(0, _characterData.guid,
            CharacterControllerType.COMRADE,
            CharacterData.GetCharacterPrefabName(_characterData.mainClassType), "");

        if (actor != null)
        {
            actor.actorController.gameObject.SetActive(true);
            // The nav mesh agent is disabled so this window can place the actor by setting its
            // transform directly in Update and the popup handlers.
            actor.actorController.navMeshAgent.enabled = false;
            actor.SetHideMob(true);

            actor.transform.position = _rootOffset;
            actor.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
            actor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f, 0.0f, 0.0f, null, null, true, true);
            _actorController = actor.actorController;

            // The actor gets an AudioListener and the 2D camera's listener is switched off,
            // leaving one listener active; HideSelectedCharacter switches the 2D one back on.
            _actorController.gameObject.AddComponent<AudioListener>();
            VillageHud.instance.Enable2DCameraAudioListener(false);
        }
    }

    private void HideSelectedCharacter()
    {
        // The body is restored only when both the character data and a backup exist, for example
        // not on the first entry before ShowCharacter has run.
        if (_characterData != null && _backupActorBody != null)
        {
            _characterData.SetActorBody(_backupActorBody);
        }

        if (null != _actorController)
        {
            // Removes the preview actor from the team and kills its summons before the selection
            // is cleared.
            GameManager.instance.currentGameModeController.teamManager.RemoveActor(_actorController.actor);
            ClearSummonActor();
        }

        // Clearing the selection hides the play button in Update and makes a late
        // animation-complete callback return early.
        _currentSelectedBaseSkillData = null;
        _currentSelectedAttributeSkillData = null;
        _currentSelectedSpecialSkillData = null;
        _isPlayingSkill = false;
        VillageHud.instance.Enable2DCameraAudioListener(true);
    }
    #endregion

    #region 메인 스킬 리스트 세팅하기

    public void OnChangeSkillList()
    {
        SkillCategory PreCategory = _currentSkillBoxCategory;

        // Index 0 maps to ACTIVE and 1 to UTILITY; any other index leaves the category unchanged,
        // so the method returns without rebuilding.
        switch (_checkBoxGroup.GetSelectCheckBoxIndex())
        {
            case 0: _currentSkillBoxCategory = SkillCategory.ACTIVE; break;
            case 1: _currentSkillBoxCategory = SkillCategory.UTILITY; break;
        }

        // Skips the rebuild when the tab did not change. InitWindow sets ACTIVE before
        // SetCheckBoxState(0), so a callback fired from there finds no change.
        if (PreCategory == _currentSkillBoxCategory)
        {
            return;
        }

        UpdateSkillList();
    }

    /// <summary>
    /// 메인창으로 자연스럽게 들어갈 때 가장 처음 실행되는 함수
    /// </summary>
    private void InitWindow()
    {
        // Runs on every entry, resume and after a skill reset. It resets the tab to ACTIVE,
        // reloads the selected character, rebuilds the list with the scroll reset, hides the
        // popups and command boxes, and refreshes the labels and the reset count.
        _currentSkillBoxCategory = SkillCategory.ACTIVE;
        _checkBoxGroup.SetStartingState(0);
        _checkBoxGroup.SetCheckBoxState(0);

        // 선택된 캐릭터 정보
        _characterData = GameManager.instance.playerData.GetSelectedCharacterData();

        // 기초 배경 셋팅
        // 기본 스킬 리스트 불러와서 스킬 리스트 갱신
        List<BaseSkillTableData> BaseSkillList = TableManager.instance.GetTable<SkillTable>().dictBaseSkillDataList[_characterData.classType];

        GameObject BackGrounObj = transform.Find("Window/BackGround").gameObject;
        if (null != BackGrounObj)
        {
            BackGrounObj.SetActive(false);
        }

        _baseSkillPopup.gameObject.SetActive(false);
        _attributeSkillPopup.gameObject.SetActive(false);
        _specialSkillPopup.gameObject.SetActive(false);

        _charLevelLabel.text = _characterData.level.ToString();
        _skillPointLabel.text = _characterData.skillPoint.ToString();

        UpdateSkillList();
        _commandBoxObj1.SetActive(false);
        _commandBoxObj2.SetActive(false);
        UpdateResetItemCount();
    }

    private void UpdateResetItemCount()
    {
        // Looks up the player's etc item with this id, the same id that OnUseResetItem asks for.
        ItemData resetItem = GameManager.instance.playerData.GetEtcItemData(15291);
        if(null != resetItem)
        {
            _skillResetCount.SetText("{0:N0}", resetItem.itemCount);
        }
        else
        {
            // With no such item the label shows 0 rather than keeping the previous count.
            _skillResetCount.SetText("{0:N0}", 0);
        }
    }

    // 스킬 업그레이드 후 재갱신 요청
    public void UpdateSkillList(bool resetPosition = true)
    {
        // Because the pool is cleared right after the grid children are deleted, GetSkillListItem
        // creates a new row for each index during this pass.
        _skillGrid.DeleteAllChild();
        _characterSpecialSkillItem = null;
        _characterSkillItemList.Clear();

        // Only the ACTIVE tab gets the special-skill row, built from the special skill id in the
        // character's promotion data.
        if (_currentSkillBoxCategory == SkillCategory.ACTIVE)
        {
            CreateSkillSpecialListItem();
            SpecialSkillData specialData = TableManager.instance.GetTable<SkillTable>().
                GetSpecialSkillData(_characterData.classType, _characterData.GetPromotionData().specialSkillID);
            _characterSpecialSkillItem.SetSkillData(specialData, _characterData);
        }

        List<BaseSkillTableData> baseSkillList = TableManager.instance.GetTable<SkillTable>().dictBaseSkillDataList[_characterData.classType];
        int index = 0;
        // The index counts only the skills that pass the category filter, so the keys stay 1-based
        // and gap-free. For example, skills [ACTIVE, UTILITY, ACTIVE] on the active tab yield
        // CHAR_SKILL_BASE_1 and CHAR_SKILL_BASE_2.
        for (int i = 0; i < baseSkillList.Count; i++)
        {
            if (baseSkillList[i].category != _currentSkillBoxCategory) continue;

            CharacterSkillListItem skillListItem = GetSkillListItem(index);
            skillListItem.SetSkilData(baseSkillList[i], _characterData);

            GameObject baseObject = skillListItem.transform.Find("BaseSkill").gameObject;

            // An existing SceneUIObject is unregistered before it gets its new key and is
            // registered again, so one object is never registered twice; a row without one gets
            // one added.
            SceneUIObject itemInfoWorld = baseObject.GetComponent<SceneUIObject>();
            if (itemInfoWorld != null)
            {
                itemInfoWorld.UnregisterUIObject();
            }
            else
            {
                itemInfoWorld = baseObject.gameObject.AddComponent<SceneUIObject>();
            }
            itemInfoWorld.Initialize("CHAR_SKILL_BASE_" + (index + 1));
            itemInfoWorld.RegisterUIObject();
            index++;
        }

        // Reposition lays out the rows that were just added. Passing resetPosition as false keeps
        // the current scroll offset, for example when refreshing after an upgrade.
        _skillGrid.Reposition();
        if (resetPosition == true)
        {
            _skillScrollView.ResetPosition();
        }
    }

    private void CreateSkillSpecialListItem()
    {
        // Builds the row from the prefab as a child of the grid only when none exists yet. If the
        // prefab lacks the list-item component, it is added.
        if (null == _characterSpecialSkillItem)
        {
            GameObject sourceObject = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/SkillSpecialItemList", "None");
            GameObject listObject = NGUITools.AddChild(_skillGrid.gameObject, sourceObject);
            _characterSpecialSkillItem = listObject.GetComponent<CharacterSpecialSkillListItem>();
            if (_characterSpecialSkillItem == null) _characterSpecialSkillItem = listObject.AddComponent<CharacterSpecialSkillListItem>();
        }
    }

    private CharacterSkillListItem GetSkillListItem(int index)
    {
        // Returns a pooled row when one exists at this index; otherwise it creates one and appends
        // it. Callers must ask for indices in order 0, 1, 2… so the appended row lands at the
        // requested index.
        if (_characterSkillItemList.Count > index)
        {
            return _characterSkillItemList[index];
        }

        GameObject sourceObject = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/SkillItemList", "None");
        GameObject listObject = NGUITools.AddChild(_skillGrid.gameObject, sourceObject);
        CharacterSkillListItem skillListItem = listObject.GetComponent<CharacterSkillListItem>();
        if (skillListItem == null) skillListItem = listObject.AddComponent<CharacterSkillListItem>();
        _characterSkillItemList.Add(skillListItem);

        return skillListItem;
    }

    #endregion

    #region 필요한 정보 팝업 띄우기
    // 기본 스킬 정보 팝업
    public void OnShowBaseSkillPopup(int skillID)
    {
        // Opens the base popup and makes the base skill the only selection. It puts the actor back
        // in its idle pose and clears the playing flag so OnClickPlayButton starts the new skill's
        // chain at once.
        _baseSkillPopup.gameObject.SetActive(true);
        _baseSkillPopup.OnBaseSkill(skillID);

        _currentSelectedAttributeSkillData = null;
        _currentSelectedSpecialSkillData = null;
        _currentSelectedBaseSkillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(_characterData.classType, skillID);
        _isPlayingSkill = false;
        _actorController.transform.position = _rootOffset;
        _actorController.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        // The command hint comes from the base skill's commandImg string key.
        SetCommandBox(_currentSelectedBaseSkillData.commandImg);
        OnClickPlayButton();
    }

    // 특성 스킬 정보 팝업
    public void OnShowAttributeSkillPopup(int skillID)
    {
        // Same flow as the base popup, with the selection switched to the attribute skill and its
        // command key.
        _attributeSkillPopup.gameObject.SetActive(true);
        _attributeSkillPopup.OnAttributeSkill(skillID);

        _currentSelectedBaseSkillData = null;
        _currentSelectedSpecialSkillData = null;
        _currentSelectedAttributeSkillData = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(_characterData.classType, skillID);
        _isPlayingSkill = false;
        _actorController.transform.position = _rootOffset;
        _actorController.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        SetCommandBox(_currentSelectedAttributeSkillData.commandImg);
        OnClickPlayButton();
    }

    // 스페셜 스킬 정보 팝업
    public void OnShowSpecialSkillPopup(int skillID)
    {
        // Same flow for the special skill. Its empty command key hides both command boxes.
        _specialSkillPopup.gameObject.SetActive(true);
        _specialSkillPopup.OnSpecialSkill(skillID);

        _currentSelectedBaseSkillData = null;
        _currentSelectedAttributeSkillData = null;
        _currentSelectedSpecialSkillData = TableManager.instance.GetTable<SkillTable>().GetSpecialSkillData(_characterData.classType, skillID);
        _isPlayingSkill = false;
        _actorController.transform.position = _rootOffset;
        _actorController.transform.rotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
        SetCommandBox("");
        OnClickPlayButton();
    }

    // 스킬 습득 알림 팝업
    public void OnShowLearnSkillPopup(int skillID)
    {
        // Reads the selected character again from player data rather than using the cached
        // _characterData.
        _learnSkillPopup.gameObject.SetActive(true);

        CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
        AttributeSkillTableData skillData = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(characterData.classType, skillID);

        // 캐릭터 포트레이트 세팅
        UISprite portrait = _learnSkillPopup.Find("Window/Portrait").GetComponent<UISprite>();
        // The sprite name is "portrait_" plus the lower-cased class name; a class value named
        // ARCHER_ALL would give "portrait_archer_all".
        portrait.spriteName = "portrait_" + characterData.classType.ToString().ToLower();

        // 스킬 이름 텍스트 세팅
        UILabel label = _learnSkillPopup.Find("Window/SkillBox/TextBox/Label").GetComponent<UILabel>();
        label.SetTextByLocalizedString(skillData.skillName);

        // 스킬 아이콘 텍스쳐 세팅
        UITexture icon = _learnSkillPopup.Find("Window/SkillBox/AttributeSkill/Icon").GetComponent<UITexture>();
        icon.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + skillData.skillIconImg);
    }

    public void OnClickPlayButton()
    {
        // A click during a running chain does nothing. Otherwise the selection is checked in the
        // order base, attribute, special, and only one with preview animations starts a chain.
        if (_isPlayingSkill == false)
        {
            // 액션 정보 갱신하기
            if (null != _currentSelectedBaseSkillData && _currentSelectedBaseSkillData.previewAniName.Count > 0)
            {
                _isPlayingSkill = true;
            }
            else if (null != _currentSelectedAttributeSkillData && _currentSelectedAttributeSkillData.previewAniName.Count > 0)
            {
                _isPlayingSkill = true;
            }
            if (null != _currentSelectedSpecialSkillData && _currentSelectedSpecialSkillData.previewAniName.Count > 0)
            {
                _isPlayingSkill = true;
            }

            if (_isPlayingSkill == true)
            {
                // The chain starts at the first animation, and the completion handler advances
                // through the rest.
                _currentPlayAniIndex = 0;
                PlaySkillnimation();
                _actorController.onAnimationCompleteHandler = OnAnimationCompleteHandler;
            }
        }
    }

    // 각 특성레벨별 스킬 리스트 갱신 요청
    public void UpdateAttributeSkillIcon(int skillID)
    {
        // Maps the attribute skill id to the base skill that owns it, then updates only the first
        // row showing that base skill; rows without base data are skipped.
        BaseSkillTableData baseData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData_Attr(_characterData.classType, skillID);

        for (int i = 0; i < _characterSkillItemList.Count; i++)
        {
            if (_characterSkillItemList[i].GetBaseSkillData() == null) continue;
            if (_characterSkillItemList[i].GetBaseSkillData().skillId != baseData.skillId) continue;

            _characterSkillItemList[i].UpdateAttributeSkillData(skillID);
            break;
        }
    }

    // 스킬 포인트 라벨 갱신
    public void UpdateSkillPoint()
    {
        // Shows the skill point value currently held in the cached character data.
        _skillPointLabel.text = _characterData.skillPoint.ToString();
    }

    private void PlaySkillnimation()
    {
        // LAST marks "nothing to play": if no selection has preview animations, it stays LAST and
        // no animation is set.
        ActionKind ActKind = ActionKind.LAST;
        ActorAction Action = null;
        float cut = 0;
        float delay = 0;

        if (null != _currentSelectedBaseSkillData && _currentSelectedBaseSkillData.previewAniName.Count > 0)
        {
            // Enum.Parse throws when the table name matches no ActionKind member.
            ActKind = (ActionKind)System.Enum.Parse(typeof(ActionKind), _currentSelectedBaseSkillData.previewAniName[_currentPlayAniIndex]);
            Action = _actorController.GetAction(ActKind);
            // cut is the action's frame count divided by 60, minus this step's break time, clamped
            // at 0. For example, 90 frames with a break time of 1.0 give 1.5 - 1.0 = 0.5. If the
            // break list is shorter than the index, cut and delay stay 0.
            if (_currentPlayAniIndex < _currentSelectedBaseSkillData.previewBreakTimeList.Count)
            {
                cut = Action.actorBasic.frame / 60f - _currentSelectedBaseSkillData.previewBreakTimeList[_currentPlayAniIndex];
                cut = cut > 0f ? cut : 0f;

                // delay applies the previous step's break time to the current action. It is used
                // only as a switch below: a positive value makes the fourth argument 0.2 instead
                // of 0.
                if (_currentPlayAniIndex > 0)
                {
                    delay = Action.actorBasic.frame / 60f - _currentSelectedBaseSkillData.previewBreakTimeList[_currentPlayAniIndex - 1];
                    delay = delay > 0f ? delay : 0f;
                }
            }
        }
        else if (null != _currentSelectedAttributeSkillData && _currentSelectedAttributeSkillData.previewAniName.Count > 0)
        {
            // Same cut and delay computation, using the attribute skill's animation and break
            // lists.
            ActKind = (ActionKind)System.Enum.Parse(typeof(ActionKind), _currentSelectedAttributeSkillData.previewAniName[_currentPlayAniIndex]);
            Action = _actorController.GetAction(ActKind);
            if (_currentPlayAniIndex < _currentSelectedAttributeSkillData.previewBreakTimeList.Count)
            {
                cut = Action.actorBasic.frame / 60f - _currentSelectedAttributeSkillData.previewBreakTimeList[_currentPlayAniIndex];
                cut = cut > 0f ? cut : 0f;

                if (_currentPlayAniIndex > 0)
                {
                    delay = Action.actorBasic.frame / 60f - _currentSelectedAttributeSkillData.previewBreakTimeList[_currentPlayAniIndex - 1];
                    delay = delay > 0f ? delay : 0f;
                }
            }
        }
        else if (null != _currentSelectedSpecialSkillData && _currentSelectedSpecialSkillData.previewAniName.Count > 0)
        {
            // Same cut and delay computation, using the special skill's animation and break lists.
            ActKind = (ActionKind)System.Enum.Parse(typeof(ActionKind), _currentSelectedSpecialSkillData.previewAniName[_currentPlayAniIndex]);
            Action = _actorController.GetAction(ActKind);
            if (_currentPlayAniIndex < _currentSelectedSpecialSkillData.previewBreakTimeList.Count)
            {
                cut = Action.actorBasic.frame / 60f - _currentSelectedSpecialSkillData.previewBreakTimeList[_currentPlayAniIndex];
                cut = cut > 0f ? cut : 0f;

                if (_currentPlayAniIndex > 0)
                {
                    delay = Action.actorBasic.frame / 60f - _currentSelectedSpecialSkillData.previewBreakTimeList[_currentPlayAniIndex - 1];
                    delay = delay > 0f ? delay : 0f;
                }
            }
        }

        if (ActKind != ActionKind.LAST)
        {
            // Summons from the previous step are killed before each step starts.
            ClearSummonActor();

            _actorController.SetAnimation(ActKind, 0, 0,
                                          (delay > 0f) ? 0.2f : 0f, cut,
                                          null, null, true, true);
        }
    }

    private void OnAnimationCompleteHandler(ActionKind completeActionKind)
    {
        // A completion that arrives after the selection was cleared is ignored.
        if (null == _currentSelectedBaseSkillData && null == _currentSelectedAttributeSkillData && null == _currentSelectedSpecialSkillData)
        {
            return;
        }

        // Refills stamina to the maximum by adding the missing amount; for example, max 100 and
        // current 30 adds 70.
        _actorController.actor.AddStamina( _actorController.actor.GetMaxStamina() - _actorController.actor.GetStamina(),false );

        // Moves to the next preview step, which plays if the selected skill's list has that many
        // entries.
        _currentPlayAniIndex++;

        if (null != _currentSelectedBaseSkillData && _currentPlayAniIndex < _currentSelectedBaseSkillData.previewAniName.Count)
        {
            PlaySkillnimation();
        }
        else if (null != _currentSelectedAttributeSkillData && _currentPlayAniIndex < _currentSelectedAttributeSkillData.previewAniName.Count)
        {
            PlaySkillnimation();
        }
        else if (null != _currentSelectedSpecialSkillData && _currentPlayAniIndex < _currentSelectedSpecialSkillData.previewAniName.Count)
        {
            PlaySkillnimation();
        }
        else
        {
            // End of the chain: the index resets, the handler is unhooked, the actor goes back to
            // idle, and clearing the flag lets Update show the play button and pin the actor
            // again.
            _currentPlayAniIndex = 0;
            _actorController.onAnimationCompleteHandler = null;
            _actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f, 0.0f, 0.0f, null, null, true, true);
            _isPlayingSkill = false;
        }
    }

    private void ClearSummonActor()
    {
        // summon 되어 있던 몬스터 들 죽인다.
        for (int cc = _actorController.actor.summonActorList.Count - 1; cc >= 0 ; --cc)
        {
            // The loop runs backward, so it stays valid even if killing a summon removes it from
            // the list. Summons already dead are skipped.
            Actor summon = _actorController.actor.summonActorList[cc];
            if (null != summon && null != summon && false == summon.dead )
            {
                summon.EnterDeadAnimation();
                summon.actorController.SetMode(ActionKind.DIE, 0, 0.1f);
            }
        }
    }

    private void SetCommandBox(string strKey)
    {
        // A key that is blank or only whitespace hides both boxes and starts no coroutine.
        if (strKey.Trim().Equals(string.Empty))
        {
            _commandBoxObj1.SetActive(false);
            _commandBoxObj2.SetActive(false);
            return;
        }

        StartCoroutine(CrtDeactiveCommandBox(strKey));
    }

    private IEnumerator CrtDeactiveCommandBox(string strKey)
    {
        // First lays out a placeholder in both boxes, which also destroys icons left over from the
        // previous command. Both boxes are then parked at x -1000 until the real layout below.
        SetCommandBoxDetail("[A]", _commandBoxObj1, ref _commandObjList1);
        SetCommandBoxDetail("[A]", _commandBoxObj2, ref _commandObjList2);

        _commandBoxObj1.transform.localPosition = new Vector3(-1000f, -185f);
        _commandBoxObj2.transform.localPosition = new Vector3(-1000f, -290f);

        // Waits one frame before reading and laying out the real command text.
        yield return null;

        string strCommand = TableManager.instance.GetTable<String2Table>().GetStringData(strKey);

        GLog.Debug.Log.Invoke(strCommand);

        // A slash splits the command into lines. For example, "[A][A]/[S]" fills box 1 with
        // "[A][A]" and box 2 with "[S]"; parts after the second are not shown.
        string[] split = strCommand.Split('/');
        if (null == split && 0 == split.Length)
        {
            _commandBoxObj1.SetActive(false);
            _commandBoxObj2.SetActive(false);
        }

        SetCommandBoxDetail(split[0], _commandBoxObj1, ref _commandObjList1);
        
        // With one line, box 1 takes the lower slot at y -290 and box 2 is hidden. With two lines,
        // box 1 moves up to -185 and box 2 takes -290.
        if (split.Length == 1)
        {
            _commandBoxObj1.transform.localPosition = new Vector3(0.0f, -290.0f);
            _commandBoxObj2.SetActive(false);
        }
        else
        {
            _commandBoxObj1.transform.localPosition = new Vector3(0.0f, -185.0f);
            SetCommandBoxDetail(split[1], _commandBoxObj2, ref _commandObjList2);
            _commandBoxObj2.transform.localPosition = new Vector3(0.0f, -290.0f);
        }
    }

    /// <summary>
    /// The list is passed by ref because it is replaced with a new list below, and the caller's
    /// field must see that new list.
    /// </summary>
    void SetCommandBoxDetail(string strCmd, GameObject cmdBoxObj, ref List<GameObject> cmdObjList)
    {
        if (false == string.IsNullOrEmpty(strCmd))
        {
            // The child named "Command" serves as the icon template. It is hidden, and every
            // earlier icon except the template is destroyed.
            cmdBoxObj.SetActive(true);

            GameObject cmdObj = cmdBoxObj.transform.FindChild("Command").gameObject;
            cmdObj.SetActive(false);

            for (int i = cmdObjList.Count - 1; i >= 0; --i )
            {
                if (cmdObj != cmdObjList[i])
                {
                    GameObject.Destroy(cmdObjList[i]);
                    cmdObjList.RemoveAt(i);
                }
            }
            // Because the new list starts empty, the first token found reuses the template object
            // and later tokens are cloned from it.
            cmdObjList = new List<GameObject>();

            UILabel label = cmdBoxObj.transform.Find("Label").GetComponent<UILabel>();
            // A center pivot puts the label's origin at its middle, which the probe coordinates
            // below rely on.
            label.pivot = UIWidget.Pivot.Center;

            // 넣을 문자의 최소 너비를 얻는다.
            strCmd = ' ' + strCmd;
            // The leading space also means no token starts at character index 0, which the fIndex
            // > 0 test below would skip. Lower-case tokens are upper-cased so they match the cases
            // below.
            strCmd = strCmd.Replace("[a]", "[A]");
            strCmd = strCmd.Replace("[s]", "[S]");
            strCmd = strCmd.Replace("[d]", "[D]");

            List<string> lstCommandString = new List<string>();

            // Scans 3-character windows from the end, so a space inserted at or after ll never
            // shifts positions not yet scanned. For example, " [A][S]" becomes " [A] [S]": at ll 4
            // a space goes before "[S]", and at ll 1 "[A]" is already surrounded by spaces.
            for (int ll = strCmd.Length - 3; ll >= 0; --ll)
            {
                string strTemp = strCmd.Substring(ll, 3);

                switch (strTemp)
                {
                    case "[A]":
                    case "[S]":
                    case "[D]":
                        {
                            lstCommandString.Insert(0, strTemp);

                            if (ll + 3 < strCmd.Length &&
                                false == (strCmd.Substring(ll + 3, 1).Equals(" ")))
                            {
                                strCmd = strCmd.Insert(ll + 3, " ");
                            }

                            if (ll - 1 >= 0 &&
                                false == (strCmd.Substring(ll - 1, 1).Equals(" ")))
                            {
                                strCmd = strCmd.Insert(ll, " ");
                            }
                            break;
                        }
                    default: break;
                }
            }
            label.text = strCmd;

            // Measures the width of a single "A" and the narrowest of the three tokens; these set
            // the probe step and the icon centering below.
            label.text = "A";
            float fSSizeWidth = label.printedSize.x;
            label.text = "[A]";
            float fMinSizeWidth = label.printedSize.x;
            label.text = "[S]";
            fMinSizeWidth = (fMinSizeWidth < label.printedSize.x) ? fMinSizeWidth : label.printedSize.x;
            label.text = "[D]";
            fMinSizeWidth = (fMinSizeWidth < label.printedSize.x) ? fMinSizeWidth : label.printedSize.x;

            label.text = strCmd;
            // The font size serves as the row height and as the inset from the label's edge.
            float pivotWidth = label.fontSize;

            // The probe starts in the middle of the top-left character cell. For example, a 200 by
            // 40 label with font size 20 starts at (-90, 10), scans rows at y 10 and -10, and
            // stops before -30 because that is past -20.
            float fWidth = -label.printedSize.x * 0.5f + pivotWidth * 0.5f;
            float fHeight = label.printedSize.y * 0.5f - pivotWidth * 0.5f;

            while (fHeight > -(label.printedSize.y * 0.5f))
            {
                // Each row is stepped across in increments of the narrowest token width, asking
                // the label which character and word lie at each point.
                while (fWidth < label.printedSize.x * 0.5f)
                {
                    int fIndex = label.GetCharacterIndexAtPosition(new Vector2(fWidth, fHeight), true);
                    string strSymbol = label.GetWordAtPosition(new Vector2(fWidth, fHeight));

                    if (false == string.IsNullOrEmpty(strSymbol) && fIndex > 0)
                    {
                        strSymbol.Trim();
                        switch (strSymbol)
                        {
                            case "[A]":
                            case "[S]":
                            case "[D]":
                                {
                                    // Steps back half an "A", then moves right one unit at a time
                                    // until it reaches an A, S or D. The continue inside the
                                    // switch goes to the next loop iteration, and since
                                    // bIsSameSymbol is now false the loop ends without adding 1.
                                    fWidth -= fSSizeWidth * 0.5f;
                                    bool bIsSameSymbol = true;
                                    for (int ii = 0; bIsSameSymbol == true && ii < fMinSizeWidth; ii++)
                                    {
                                        char cCheck = label.text[label.GetCharacterIndexAtPosition(new Vector2(fWidth, fHeight), true)];
                                        switch (cCheck)
                                        {
                                            case 'A':
                                            case 'S':
                                            case 'D':
                                                {
                                                    bIsSameSymbol = false;
                                                    continue;
                                                }
                                            default: break;
                                        }
                                        fWidth += 1;
                                    }
                                    bIsSameSymbol = true;
                                    // Keeps moving right while the probe stays on a letter, then
                                    // steps back half an "A". This leaves fWidth near the letter's
                                    // center; each loop runs at most fMinSizeWidth steps.
                                    for (int ii = 0; bIsSameSymbol == true && ii < fMinSizeWidth; ii++)
                                    {
                                        char cCheck = label.text[label.GetCharacterIndexAtPosition(new Vector2(fWidth, fHeight), true)];
                                        switch (cCheck)
                                        {
                                            case 'A':
                                            case 'S':
                                            case 'D':
                                                {
                                                    break;
                                                }
                                            default:
                                                bIsSameSymbol = false;
                                                continue;
                                        }
                                        fWidth += 1;
                                    }
                                    fWidth -= fSSizeWidth * 0.5f;

                                    GameObject cmd;

                                    // The first icon reuses the template; later ones are clones
                                    // parented to the same box.
                                    if (0 == cmdObjList.Count)
                                    {
                                        cmd = cmdObj;
                                    }
                                    else
                                    {
                                        cmd = GameObject.Instantiate(cmdObj) as GameObject;
                                        cmd.transform.parent = cmdBoxObj.transform;
                                    }

                                    cmdObjList.Add(cmd);
                                    cmd.SetActive(true);

                                    cmd.transform.localPosition = new Vector3(fWidth, fHeight , 0.0f);

                                    // Icon scale depends on the main class; a class not listed
                                    // keeps the scale the object already had.
                                    switch (_characterData.mainClassType)
                                    {
                                        case CharacterClassType.WARRIOR_ALL: cmd.transform.localScale = Vector3.one * 0.5f; break;
                                        case CharacterClassType.ARCHER_ALL: cmd.transform.localScale = Vector3.one * 0.48f; break;
                                        case CharacterClassType.CLERIC_ALL: cmd.transform.localScale = Vector3.one * 0.48f; break;
                                        case CharacterClassType.SORCERESS_ALL: cmd.transform.localScale = Vector3.one * 0.4f; break;
                                        case CharacterClassType.ACADEMIC_ALL: cmd.transform.localScale = Vector3.one * 0.4f; break;
                                        case CharacterClassType.ASSASSIN_ALL: cmd.transform.localScale = Vector3.one * 0.4f; break;
                                    }

                                    UITexture skillTexture = cmd.GetComponent<UITexture>();
                                    UISprite skillSprite = cmd.GetComponent<UISprite>();

                                    // [A] and [S] show a class-specific action texture with the
                                    // sprite off, and [D] shows the sprite with the texture off.
                                    switch (strSymbol)
                                    {
                                        case "[A]":
                                            skillTexture.enabled = true;
                                            skillTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/"
                                                                                                + UIProperty.GetAttackTextureName(_characterData.mainClassType));
                                            skillSprite.enabled = false;
                                            break;
                                        case "[S]":
                                            skillTexture.enabled = true;
                                            skillTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Action/"
                                                                                                + UIProperty.GetSpecialTextureName(_characterData.mainClassType));
                                            skillSprite.enabled = false;
                                            break;
                                        case "[D]":
                                            skillTexture.enabled = false;
                                            skillSprite.enabled = true;
                                            break;
                                        default: break;
                                    }
                                }
                                break;
                            default: break;
                        }
                    }
                    fWidth += fMinSizeWidth;
                }
                // Returns to the left edge and moves down one row.
                fWidth = -label.printedSize.x * 0.5f + pivotWidth * 0.5f;
                fHeight -= pivotWidth;
            }

            // Each token is wrapped in [00] and [ff] tags before the final text is set on the
            // label.
            strCmd = strCmd.Replace("[A]", "[00][A][ff]");
            strCmd = strCmd.Replace("[S]", "[00][S][ff]");
            strCmd = strCmd.Replace("[D]", "[00][D][ff]");
            label.text = strCmd;
        }
        else
        {
            // An empty command hides the box and spawns no icons.
            cmdBoxObj.SetActive(false);
        }
    }
    #endregion

    #region 가로 세로 연동

    public void OnOrientationChanged()
    {
        // Each object gets a fixed layout position per orientation, scaled by CalcPosScreenRatio;
        // the play button is placed directly. The camera anchor is then switched to match.
        if (RotationManager.Instance.isLandscape)
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
            _leftInfoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-377f, 0f);
            _rightInfoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(212f, 0f);
            _playButtonObj.transform.localPosition = Vector3.zero;
            _baseSkillPopup.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(215f, 0f);
            _attributeSkillPopup.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(215f, 0f);
            _specialSkillPopup.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(215f, 0f);
            _learnSkillPopup.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _resetBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(575f, 0f);
        }
        else
        {
            _titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
            _leftInfoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 370f);
            _rightInfoObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -274f);
            _playButtonObj.transform.localPosition = new Vector3(0f, -84f);
            _baseSkillPopup.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -300f);
            _attributeSkillPopup.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -300f);
            _specialSkillPopup.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -300f);
            _learnSkillPopup.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _resetBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(294.0f, 245.0f);
        }

        SetTargetTrans();
    }
    #endregion

    public void OnUseResetItem()
    {
        // The item name fills both the confirmation text and the not-enough-items toast.
        ItemTableData itemTableData = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(15291);
        string itemName = TableManager.instance.GetItemStringData(itemTableData.nameStringID);

        PopupManager.instance.ShowTwobuttonPopup(
            string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_UseSkillReset"), itemName),
            TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"),
            () =>
            {
                // The count is read again when Yes is pressed, so it reflects the inventory at
                // confirm time rather than when the popup opened.
                ItemData resetItem = GameManager.instance.playerData.GetEtcItemData(15291);
                if (null == resetItem || resetItem.itemCount <= 0)
                {
                    // ex) 스킬 초기화 아이템 이(가) 부족합니다.
                    string toast = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughItem2"), itemName);
                    Overlay.instance.ActivateToastMessage(toast);
                    return;
                }

                // A reset is sent only if at least one attribute skill across all skills has an id
                // above 0. Otherwise, including when no character data is cached, a toast explains
                // that nothing can be reset.
                bool isExistAttributeSkillLevel = false;
                CharacterData characterData = _characterData;
                if (characterData != null)
                {
                    for (int skillDataIndex = 0; skillDataIndex < characterData.skillDataList.Count; ++skillDataIndex)
                    {
                        if (isExistAttributeSkillLevel == true)
                        {
                            break;
                        }

                        List<AttributeSkillData> attributeSkillData = characterData.skillDataList[skillDataIndex].attributeSkillData;
                        for (int attributeSkillIndex = 0; attributeSkillIndex < attributeSkillData.Count; ++attributeSkillIndex)
                        {
                            if (attributeSkillData[attributeSkillIndex].attributeSkillId > 0)
                            {
                                isExistAttributeSkillLevel = true;
                                break;
                            }
                        }
                    }
                }

                if (isExistAttributeSkillLevel == true)
                {
                    // The reply is handled by OnRecvSkillReset, which receives the request object.
                    MetaNetworkManager.SendSkillReset(OnRecvSkillReset, characterData.GUID);
                }
                else
                {
                    // "스킬 초기화 가능한 보유 레벨이 없습니다."
                    string toast = TableManager.instance.GetStringData("GameUI_Skill_ResetImpossible");
                    Overlay.instance.ActivateToastMessage(toast);
                }
            },
            TableManager.instance.GetStringData("GameUI_Common_No"),
            () =>
            {
                // 아무것도 하지 않음
            }
        );
    }

    private void OnRecvSkillReset(object req, ApiClient client)
    {
        MetaNetworkManager.Log.Invoke(client.debugLogString);
        PktSkillReset pkt = (PktSkillReset)req;

        // The success popup shows only when there is no error. On an error the state update below
        // is skipped.
        if (pkt.IsError())
        {
            // The loading indicator tied to this request is cleared on both the error path and the
            // success path.
            Overlay.instance.DeactivateLoadingIndicatorReq(req);
            return;
        }
        PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Ok_SkillPointReset", "GameUI_Common_Ok");

        CharacterData selectedCharacterData = _characterData;
        if( selectedCharacterData != null )
        {
            // Skill points come from the response, every attribute skill entry is reset, and
            // learnable skills are rechecked from the new state.
            selectedCharacterData.skillPoint = pkt.response.NewSkillPoint;
            for (int skillDataIndex = 0; skillDataIndex < selectedCharacterData.skillDataList.Count; ++skillDataIndex)
            {
                List<AttributeSkillData> attributeSkillData = selectedCharacterData.skillDataList[skillDataIndex].attributeSkillData;
                for (int attributeSkillIndex = 0; attributeSkillIndex < attributeSkillData.Count; ++attributeSkillIndex)
                {
                    attributeSkillData[attributeSkillIndex].Reset();
                }
            }
            selectedCharacterData.CheckPossbleToLearnNewSkill();
        }
        // 리셋 아이템을 업데이트
        GameManager.instance.playerData.AddEtcItemData(new ItemData(pkt.response.UpdatedItem));
        // The item data from the response replaces the local copy before the count label is
        // refreshed.
        UpdateResetItemCount();

        // Rebuilds the list and labels from the updated character data.
        InitWindow();
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
    }

}
