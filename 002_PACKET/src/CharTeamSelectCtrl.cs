/*
 * Drives the team-selection window: a scrollable list of character icons, a row of team slots, and
 * a 3D preview in which the player's own actors are borrowed from the team manager and stood on
 * scene markers for each filled slot. Awake finds the UI pieces, wires the slot buttons and calls
 * InitPreview to bind the preview camera and the landscape and portrait markers. InitCharacterSlot
 * must then run to pick the normal or friend slot set and fill the list. Clicks on list items or
 * slots go through SetCharacterSlot, which toggles a character in or out and keeps filled slots
 * packed from the front. Each borrowed actor's earlier pose, active flag and navigation agent are
 * kept in a playerActorInfo so they can be put back on deselect or in ClearCharacterSlot, and the
 * slot choice is saved to and reloaded from the quest manager per team select type.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharTeamSelectCtrl : MonoBehaviour
{
    /// <summary>
    /// Size of the normal slot set. Slot index 0 is the leader, whose leader skill fills the skill
    /// box.
    /// </summary>
    const int MY_TEAM_SLOT_MAX = 3;
    const int TEAM_LEADER_SLOT_INDEX = 0;
    /// <summary>
    /// The friend slot set has one more slot than this index, so it holds four. The last one takes
    /// a friend rather than an own character and opens the friend list when clicked.
    /// </summary>
    const int FRIEND_SLOT_INDEX = 3;

    UIGrid _gridObj;

    UILabel _leaderSkillNameLabel;
    UILabel _leaderSkillDescLabel;
    GameObject _leaderSkillBoxObj;

    /// <summary>
    /// Index 0 holds the normal slot container and index 1 the friend container. InitCharacterSlot
    /// casts each index to CharacterSlotType to decide which one is active.
    /// </summary>
    GameObject[] _charSlotObjList;
    CharSlotItem[] _nomalTypeCharSlotItem;
    CharSlotItem[] _friendTypeCharSlotItem;

    WindowTeam.CharacterSlotType _CharacterSlotType;
	WindowTeam.TeamSelectType _TeamSelectType;
    WindowTeam _windowTeam;

    /// <summary>
    /// Pooled icon items under the grid, kept across InitCharacterSlot calls. Real characters are
    /// matched by guid, and hidden items are reused as empty placeholders.
    /// </summary>
    List<CharSelectItem> _charSelectItemList = new List<CharSelectItem>();
    
    /// <summary>
    /// Scene objects under TeamSelectView, one set per screen orientation. The unsuffixed
    /// properties below choose between them by RotationManager.isLandscape.
    /// </summary>
    GameObject _normalTypeSlotObj_Landscape;
    Transform[] _normalTypeCharTrans_Landscape;
    Transform[] _normalTypeCharEffectTrans_Landscape;
    GameObject _normalTypeSlotObj_Portrait;
    Transform[] _normalTypeCharTrans_Portrait;
    Transform[] _normalTypeCharEffectTrans_Portrait;

    GameObject _friendTypeSlotObj_Landscape;
    Transform[] _friendTypeCharTrans_Landscape;
    Transform[] _friendTypeCharEffectTrans_Landscape;
    GameObject _friendTypeSlotObj_Portrait;
    Transform[] _friendTypeCharTrans_Portrait;
    Transform[] _friendTypeCharEffectTrans_Portrait;

	/// <summary>
	/// Unlock effect handed to the slot that was just opened when WindowTeam.IsOpenSlot is set.
	/// </summary>
	GameObject openLockEffectPrefab = null;

    /// <summary>
    /// InitPreview detaches the preview camera from this window, so OnDestroy has to destroy it
    /// explicitly.
    /// </summary>
    Camera _previewCamera;
    UITexture _previewTexture;
    Transform _cameraTrans_Landscape;
    Transform _cameraTrans_Portrait;
    /// <summary>
    /// Position of the controlled player actor when the preview was set up. ClearCharacterSlot
    /// hands it back to the 3D camera when the preview is switched off.
    /// </summary>
    Vector3 _prevLookAt;

    /// <summary>
    /// Guards the first placement of the camera so that later InitPreview calls keep its pose.
    /// Orientation changes move it in OnOrientationChanged instead.
    /// </summary>
    bool _previewInitialized = false;

    /// <summary>
    /// A single record reused for whichever friend actor is on display, so only one friend can be
    /// previewed at a time.
    /// </summary>
    CharTeamSelectCtrl.playerActorInfo _friendActorInfo = new CharTeamSelectCtrl.playerActorInfo();

    /// <summary>
    /// Records for own actors currently moved into the preview, looked up by character guid.
    /// </summary>
    List<CharTeamSelectCtrl.playerActorInfo> _playerActorList = new List<CharTeamSelectCtrl.playerActorInfo>();

    /// <summary>
    /// Snapshot of an actor's state from before it was moved into the preview, plus the actor
    /// itself. HideSelectedCharacter uses it to restore position, rotation, active flag and
    /// navigation agent.
    /// </summary>
    public class playerActorInfo
    {
        public Transform prevTransform;
        public bool prevActive;
        public Vector3 prevPosition;
        public Quaternion prevRotation;
        public NavMeshAgent prevNavMeshAgent;
        public PlayerActor playerActor;
        
        public playerActorInfo() { }
    }

    /// <summary>
    /// Reading this property also switches which orientation variant is active: the one matching
    /// the current orientation is turned on and the other off. Any read, even a null check,
    /// therefore changes scene state.
    /// </summary>
    GameObject _normalTypeSlotObj
    {
        get
        {
            if (RotationManager.Instance.isLandscape)
            {
                if (_normalTypeSlotObj_Portrait != null) { _normalTypeSlotObj_Portrait.SetActive(false); }
                if (_normalTypeSlotObj_Landscape != null) { _normalTypeSlotObj_Landscape.SetActive(true); }
                return _normalTypeSlotObj_Landscape;
            }
            else
            {
                if (_normalTypeSlotObj_Landscape != null) { _normalTypeSlotObj_Landscape.SetActive(false); }
                if (_normalTypeSlotObj_Portrait != null) { _normalTypeSlotObj_Portrait.SetActive(true); }
                return _normalTypeSlotObj_Portrait;
            }
        }
    }
    /// <summary>
    /// Returns the marker array for the current orientation. Index i is where the actor in normal
    /// slot i stands.
    /// </summary>
    Transform[] _normalTypeCharTrans
    {
        get
        {
            if (RotationManager.Instance.isLandscape) { return _normalTypeCharTrans_Landscape; }
            else { return _normalTypeCharTrans_Portrait; }
        }
    }
    Transform[] _normalTypeCharEffectTrans
    {
        get
        {
            if (RotationManager.Instance.isLandscape) { return _normalTypeCharEffectTrans_Landscape; }
            else { return _normalTypeCharEffectTrans_Portrait; }
        }
    }

    /// <summary>
    /// Same side effect as the normal getter: reading it activates the friend container for the
    /// current orientation and deactivates the other one.
    /// </summary>
    GameObject _friendTypeSlotObj
    {
        get
        {
            if (RotationManager.Instance.isLandscape)
            {
                if (_friendTypeSlotObj_Portrait != null) { _friendTypeSlotObj_Portrait.SetActive(false); }
                if (_friendTypeSlotObj_Landscape != null) { _friendTypeSlotObj_Landscape.SetActive(true); }
                return _friendTypeSlotObj_Landscape;
            }
            else
            {
                if (_friendTypeSlotObj_Landscape != null) { _friendTypeSlotObj_Landscape.SetActive(false); }
                if (_friendTypeSlotObj_Portrait != null) { _friendTypeSlotObj_Portrait.SetActive(true); }
                return _friendTypeSlotObj_Portrait;
            }
        }
    }
    Transform[] _friendTypeCharTrans
    {
        get
        {
            if (RotationManager.Instance.isLandscape) { return _friendTypeCharTrans_Landscape; }
            else { return _friendTypeCharTrans_Portrait; }
        }
    }
    Transform[] _friendTypeCharEffectTrans
    {
        get
        {
            if (RotationManager.Instance.isLandscape) { return _friendTypeCharEffectTrans_Landscape; }
            else { return _friendTypeCharEffectTrans_Portrait; }
        }
    }

    /// <summary>
    /// Each UI reference is found and cached only while its field is still null. Transform.Find
    /// returns null for a missing path, so a renamed child fails here with a null dereference.
    /// </summary>
    void Awake()
    {
        if (_windowTeam == null)
        {
            _windowTeam = transform.GetComponent<WindowTeam>();
        }

        if (_gridObj == null)
        {
            _gridObj = transform.Find("Window/SelectBox/CharacterList/Scroll View/Grid").GetComponent<UIGrid>();
        }
        
        if (_leaderSkillNameLabel == null)
        {
            _leaderSkillNameLabel = transform.Find("LeaderSkillBox/SkillName").GetComponent<UILabel>();
            _leaderSkillNameLabel.text = string.Empty;            
        }

        if (_leaderSkillDescLabel == null)
        {
            _leaderSkillDescLabel = transform.Find("LeaderSkillBox/SkillDesc").GetComponent<UILabel>();
            _leaderSkillDescLabel.text = string.Empty; 
        }

        if (_leaderSkillBoxObj == null)
        {
            _leaderSkillBoxObj = transform.Find("LeaderSkillBox").gameObject;
        }

        if (_charSlotObjList == null)
        {
            // Two entries, matching the Type0 and Type1 children and the two cases read back by
            // index in InitCharacterSlot.
            _charSlotObjList = new GameObject[2];
            _charSlotObjList[0] = transform.Find("TrigerSet/Type0").gameObject;
            _charSlotObjList[1] = transform.Find("TrigerSet/Type1").gameObject;            
        }

        if (_nomalTypeCharSlotItem == null)
        {
            _nomalTypeCharSlotItem = new CharSlotItem[MY_TEAM_SLOT_MAX];

            GameObject slotObj = null;
            string path = string.Empty;

            for (int i = 0; i < _nomalTypeCharSlotItem.Length; i++)
            {
                path = string.Format("TrigerSet/Type0/Slot{0}", i);
                slotObj = transform.Find(path).gameObject;                
                _nomalTypeCharSlotItem[i] = slotObj.GetComponent<CharSlotItem>();

                if (_nomalTypeCharSlotItem[i] == null)
                {
                    _nomalTypeCharSlotItem[i] = slotObj.AddComponent<CharSlotItem>();
                }

                // Each slot button calls OnClickCharSlotItem with its own slot object. The
                // delegate is only added when the list is empty, so a slot that already carries
                // handlers does not get a second one.
                EventDelegate del = new EventDelegate(this, "OnClickCharSlotItem");
                del.parameters[0] = new EventDelegate.Parameter(_nomalTypeCharSlotItem[i].gameObject);

                if (_nomalTypeCharSlotItem[i].slotBtn.onClick == null)
                {
                    _nomalTypeCharSlotItem[i].slotBtn.onClick = new List<EventDelegate>();
                }
                if (_nomalTypeCharSlotItem[i].slotBtn.onClick.Count == 0)
                {
                    _nomalTypeCharSlotItem[i].slotBtn.onClick.Add(del);
                }                
            }
        }

        if (_friendTypeCharSlotItem == null)
        {
            // Four slots: three for own characters and the friend slot at FRIEND_SLOT_INDEX.
            _friendTypeCharSlotItem = new CharSlotItem[FRIEND_SLOT_INDEX + 1];

            GameObject slotObj = null;
            string path = string.Empty;

            for (int i = 0; i < _friendTypeCharSlotItem.Length; i++)
            {
                path = string.Format("TrigerSet/Type1/Slot{0}", i);
                slotObj = transform.Find(path).gameObject;
                _friendTypeCharSlotItem[i] = slotObj.GetComponent<CharSlotItem>();

                if (_friendTypeCharSlotItem[i] == null)
                {
                    _friendTypeCharSlotItem[i] = slotObj.AddComponent<CharSlotItem>();
                }

                EventDelegate del = null;

                // Own-character slots in the friend set behave like normal slots. The friend slot
                // gets OnShowPopFriendList instead.
                if (i != FRIEND_SLOT_INDEX)
                {
                    del = new EventDelegate(this, "OnClickCharSlotItem");
                    del.parameters[0] = new EventDelegate.Parameter(_friendTypeCharSlotItem[i].gameObject);
                }
                else if (i == FRIEND_SLOT_INDEX)
                {
                    // For the friend slot the same OnShowPopFriendList delegate goes on friendBtn
                    // here and on slotBtn below, so either button opens the friend list.
                    _friendTypeCharSlotItem[i].IsFriendSlot = true;

                    if (_friendTypeCharSlotItem[i].friendBtn.onClick == null)
                    {
                        _friendTypeCharSlotItem[i].friendBtn.onClick = new List<EventDelegate>();
                    }

                    del = new EventDelegate(this, "OnShowPopFriendList");
                    del.parameters[0] = new EventDelegate.Parameter(_friendTypeCharSlotItem[i].gameObject);

                    if (_friendTypeCharSlotItem[i].friendBtn.onClick.Count == 0)
                    {
                        _friendTypeCharSlotItem[i].friendBtn.onClick.Add(del);
                    }
                }

                if (_friendTypeCharSlotItem[i].slotBtn.onClick == null)
                {
                    _friendTypeCharSlotItem[i].slotBtn.onClick = new List<EventDelegate>();
                }
                if (_friendTypeCharSlotItem[i].slotBtn.onClick.Count == 0)
                {
                    _friendTypeCharSlotItem[i].slotBtn.onClick.Add(del);
                }
            }
        }

		// Loaded once here and used only when a slot is marked as newly unlocked.
		openLockEffectPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Unlock_Cha_UI");

        // InitPreview must run after the friend slot array exists, because it sizes the friend
        // marker arrays from _friendTypeCharSlotItem.Length.
        InitPreview();
    }

    void OnDestroy()
    {
        // During shutdown the camera is left alone. Otherwise the detached preview camera would
        // outlive this window, since it no longer sits under it in the hierarchy.
        if (GameManager.isShuttingDown)
        {
            return;
        }

        if (_previewCamera != null)
        {
            Destroy(_previewCamera.gameObject);
        }
    }

    /// <summary>
    /// type : 슬롯 종류
    /// teamSelectType : 팀 구성 메뉴 종류
    /// </summary>
    public void InitCharacterSlot(WindowTeam.CharacterSlotType type, WindowTeam.TeamSelectType teamSelectType)
    {
        // Must run after Awake. It picks the slot set and markers for the requested type, applies
        // which slots are unlocked, rebuilds the character list for the team select type and
        // registers each list item as a scene UI object.
        CameraController.camera3d.SaveCameraPosition();
        _CharacterSlotType = type;
        _TeamSelectType = teamSelectType;

        CharSlotItem[] slotItemList = null;
        Transform[] posList = null;
        Transform[] fxPosList = null;
        if (_CharacterSlotType == WindowTeam.CharacterSlotType.NORMAL)
        {
            slotItemList = _nomalTypeCharSlotItem;
            posList = _normalTypeCharTrans;
            fxPosList = _normalTypeCharEffectTrans;
            // Each getter first flips its own landscape and portrait variants, and then SetActive
            // runs on the returned container. As a result only one container, in one orientation,
            // ends up visible.
            _normalTypeSlotObj.SetActive(true);
            _friendTypeSlotObj.SetActive(false);
        }
        else
        {
            slotItemList = _friendTypeCharSlotItem;
            posList = _friendTypeCharTrans;
            fxPosList = _friendTypeCharEffectTrans;
            _normalTypeSlotObj.SetActive(false);
            _friendTypeSlotObj.SetActive(true);
        }

        // Unlock level: OPEN_CHARACTER_SLOT_2 open gives 3, only OPEN_CHARACTER_SLOT_1 gives 2,
        // and neither gives 1. The higher unlock is checked first.
        int openSlotCount = 1;

        if(StaticFunction.OpenContentsInfo(OpenContentID.OPEN_CHARACTER_SLOT_2))
        {
            openSlotCount = 3;
        }
        else if (StaticFunction.OpenContentsInfo(OpenContentID.OPEN_CHARACTER_SLOT_1))
        {
            openSlotCount = 2;
        }

        for (int i = 0; i < slotItemList.Length; i++)
        {
            // Slot i is open while i < openSlotCount. With openSlotCount 2, slots 0 and 1 are open
            // and slot 2 is locked. Because openSlotCount is at most 3, the friend slot at index 3
            // is always passed false here.
            slotItemList[i].InitSlotData((openSlotCount > i), posList[i], fxPosList[i]);
			// When the window flags a fresh unlock, the last open slot plays the unlock effect
			// (index 1 when two are open). The flag is then reset so the effect plays once.
			if(WindowTeam.IsOpenSlot && (openSlotCount-1) == i)
			{
				slotItemList[i].SetForFirstOpen(openLockEffectPrefab);
				WindowTeam.IsOpenSlot = false;
			}
        }

        for (int i = 0; i < _charSlotObjList.Length; i++)
        {
            // Relies on the CharacterSlotType values matching the indices of _charSlotObjList.
            _charSlotObjList[i].SetActive((_CharacterSlotType == (WindowTeam.CharacterSlotType)i));
        }

        // All pooled icons are hidden first. The list builders then show the ones they fill, and
        // the items still hidden become reusable placeholders.
        for (int i = 0; i < _charSelectItemList.Count; ++i) { _charSelectItemList[i].gameObject.SetActive(false); }

        // The leader skill box is shown only for the normal team type. Dark lair takes its
        // characters from the quest manager instead of the player's list.
        if (teamSelectType == WindowTeam.TeamSelectType.NOMAL)
        {
            SetCharacterList();
            _leaderSkillBoxObj.SetActive(true);
        }
        else if (teamSelectType == WindowTeam.TeamSelectType.DARK_LAIR)
        {
            SetDarkLairCharacterList();
            _leaderSkillBoxObj.SetActive(false);
        }
        else if (teamSelectType == WindowTeam.TeamSelectType.COLOSSEUM)
        {
            SetCharacterList();
            _leaderSkillBoxObj.SetActive(false);
        }

        for (int i = 0; i < _charSelectItemList.Count; ++i)
        {
            // Every pooled item, shown or hidden, is registered under a name built from its list
            // position, so the first item becomes NEW_TEAM_SELECT_CHARACTER1. An existing
            // component is unregistered before it is reinitialised.
            var sceneUI = _charSelectItemList[i].gameObject.GetComponent<SceneUIObject>();
            if (sceneUI != null)
            {
                sceneUI.UnregisterUIObject();
            }
            else
            {
                sceneUI = _charSelectItemList[i].gameObject.AddComponent<SceneUIObject>();
            }
            sceneUI.Initialize("NEW_TEAM_SELECT_CHARACTER" + (i + 1));
            sceneUI.RegisterUIObject(true);
        }
    }

    public Camera previewCamera
    {
        get { return _previewCamera; }
    }

    /// <summary>
    /// Camera pose marker for the current orientation. Both markers are found in InitPreview.
    /// </summary>
    Transform _cameraTrans
    {
        get
        {
            if (RotationManager.Instance.isLandscape) { return _cameraTrans_Landscape; }
            else { return _cameraTrans_Portrait; }
        }
    }

    /// <summary>
    /// Binds the preview camera, texture and scene markers. TeamSelectView is looked up globally by
    /// path, so the markers stay null if the loaded scene lacks it.
    /// </summary>
    void InitPreview()
    {
        if (_previewCamera == null)
        {
            _previewCamera = transform.Find("Preview/PreviewCamera").GetComponent<Camera>();
        }

        if (_previewTexture == null)
        {
            _previewTexture = transform.Find("Preview/PreviewTexture").GetComponent<UITexture>();
        }

        GameObject obj = GameObject.Find("Scene_Asset/TeamSelectView");
        if (obj != null)
        {
            _cameraTrans_Landscape = obj.transform.Find("CameraPos");
            _cameraTrans_Portrait = obj.transform.Find("CameraPos_POT");
        }

        if (_previewCamera != null && _previewTexture != null)
        {
            // The camera is drawn at depth -1 and detached from the UI hierarchy.
            _previewCamera.depth = -1.0f;
            _previewCamera.transform.parent = null;
            _previewCamera.gameObject.SetActive(true);

            if (_previewInitialized == false)
            {
                _previewCamera.transform.position = _cameraTrans.position;
                _previewCamera.transform.rotation = _cameraTrans.rotation;
                // In landscape the field of view grows with UI root height above 720: a height of
                // 1080 gives 20 + 360 / 40 = 29 degrees, and 720 gives 20. Portrait always uses
                // 20.
                if (RotationManager.Instance.isLandscape)
                {
                    _previewCamera.fieldOfView = 20.0f + (RotationManager.Instance.uirootHeight - 720) / 40.0f;
                }
                else
                {
                    _previewCamera.fieldOfView = 20.0f;
                }
                _previewInitialized = true;
            }
        }

        if (obj != null)
        {
            // Reading _normalTypeSlotObj here already toggles the orientation variants. The getter
            // returns null while both variants are unset, and both are then found by name.
            if (_normalTypeSlotObj == null)
            {
                _normalTypeSlotObj_Landscape = obj.transform.Find("Slot_Type_01").gameObject;
                _normalTypeSlotObj_Portrait = obj.transform.Find("Slot_Type_01_POT").gameObject;
            }

            if (_normalTypeCharTrans == null)
            {
                Transform trans = obj.transform.Find("Slot_Type_01");
                _normalTypeCharTrans_Landscape = new Transform[MY_TEAM_SLOT_MAX];
                _normalTypeCharTrans_Portrait = new Transform[MY_TEAM_SLOT_MAX];
                _normalTypeCharEffectTrans_Landscape = new Transform[MY_TEAM_SLOT_MAX];
                _normalTypeCharEffectTrans_Portrait = new Transform[MY_TEAM_SLOT_MAX];
                string path = string.Empty;
                // Markers are named Slot01, Slot02 and so on, one-based, with the spawn effect
                // anchor as a child; portrait names add _POT. Index i in the arrays maps to
                // Slot{i+1}.
                for (int i = 0; i < _normalTypeCharTrans_Landscape.Length; i++)
                {
                    path = string.Format("Slot{0:D2}", i + 1);
                    _normalTypeCharTrans_Landscape[i] = trans.Find(path);
                    path += "/Select_SpawnFX_01";
                    _normalTypeCharEffectTrans_Landscape[i] = trans.Find(path);
                }

                trans = obj.transform.Find("Slot_Type_01_POT");
                for (int i = 0; i < _normalTypeCharTrans_Portrait.Length; i++)
                {
                    path = string.Format("Slot{0:D2}_POT", i + 1);
                    _normalTypeCharTrans_Portrait[i] = trans.Find(path);
                    path += "/Select_SpawnFX_01";
                    _normalTypeCharEffectTrans_Portrait[i] = trans.Find(path);
                }
            }

            if (_friendTypeSlotObj == null)
            {
                _friendTypeSlotObj_Landscape = obj.transform.Find("Slot_Type_02").gameObject;
                _friendTypeSlotObj_Portrait = obj.transform.Find("Slot_Type_02_POT").gameObject;
            }

            if (_friendTypeCharTrans == null)
            {
                Transform trans = obj.transform.Find("Slot_Type_02");
                // Friend marker arrays take their length from the friend slot array built in
                // Awake, so they cover the friend slot as well.
                _friendTypeCharTrans_Landscape = new Transform[_friendTypeCharSlotItem.Length];
                _friendTypeCharTrans_Portrait = new Transform[_friendTypeCharSlotItem.Length];
                _friendTypeCharEffectTrans_Landscape = new Transform[_friendTypeCharSlotItem.Length];
                _friendTypeCharEffectTrans_Portrait = new Transform[_friendTypeCharSlotItem.Length];
                string path = string.Empty;
                for (int i = 0; i < _friendTypeCharTrans_Landscape.Length; i++)
                {
                    path = string.Format("Slot{0:D2}", i + 1);
                    _friendTypeCharTrans_Landscape[i] = trans.Find(path);
                    path += "/Select_SpawnFX_01";
                    _friendTypeCharEffectTrans_Landscape[i] = trans.Find(path);
                }

                trans = obj.transform.Find("Slot_Type_02_POT");
                for (int i = 0; i < _friendTypeCharTrans_Portrait.Length; i++)
                {
                    path = string.Format("Slot{0:D2}_POT", i + 1);
                    _friendTypeCharTrans_Portrait[i] = trans.Find(path);
                    path += "/Select_SpawnFX_01";
                    _friendTypeCharEffectTrans_Portrait[i] = trans.Find(path);
                }
            }
        }

        StaticFunction.SetModelViewCamera(previewCamera.transform, _normalTypeCharTrans[0]);

        PlayerActor player = null;
        // The controlled player's position is remembered for ClearCharacterSlot. If no actor is
        // controlled, the previous value stays.
        player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (player != null)
        {
            _prevLookAt = player.transform.position;
        }
    }

    /// <summary>
    /// true dims the ambient light to a purple tint at intensity 0.45 and disables every light
    /// under the 3D camera, inactive children included. false sets a different tint at 0.7 and
    /// enables all of those lights, regardless of which were on before.
    /// </summary>
    public void SetLight(bool isActive)
    {
        if (isActive)
        {
            RenderSettings.ambientLight = new Color(144.0f / 255.0f, 121.0f / 255.0f, 139.0f / 255.0f);
            RenderSettings.ambientIntensity = 0.45f;

            foreach (Light light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
            {
                light.enabled = false;
            }
        }
        else
        {
            RenderSettings.ambientLight = new Color(135.0f / 255.0f, 106.0f / 255.0f, 106.0f / 255.0f);
            RenderSettings.ambientIntensity = 0.7f;

            foreach (Light light in CameraController.camera3d.GetComponentsInChildren<Light>(true))
            {
                light.enabled = true;
            }
        }
    }

    /// <summary>
    /// Returns the record already tracking this guid, or else borrows the actor from the team
    /// manager and records its state before changing it. Records whose actor is null are skipped in
    /// the search.
    /// </summary>
    playerActorInfo GetPlayerActorInfo(CharacterData charData)
    {
        playerActorInfo info = null;

        for (int i = 0; i < _playerActorList.Count; i++)
        {
            if (_playerActorList[i].playerActor == null)
            {
                continue;
            }
            if (_playerActorList[i].playerActor.characterData.guid != charData.guid)
            {
                continue;
            }
            info = _playerActorList[i];
            break;
        }

        if (info == null)
        {
            // A new record is added to the list even when the team manager returns no actor.
            info = new playerActorInfo();

            info.playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, charData.guid);
            
            if (info.playerActor != null)
            {
                // State is saved before the navigation agent is turned off and the actor is
                // activated, so a later restore puts the actor back as it was.
                info.prevTransform = info.playerActor.transform;
                info.prevActive = info.playerActor.actorController.gameObject.activeSelf;
                info.prevPosition = info.playerActor.transform.position;
                info.prevRotation = info.playerActor.transform.rotation;
                info.prevNavMeshAgent = info.playerActor.actorController.navMeshAgent;

                info.prevNavMeshAgent.enabled = false;
                info.playerActor.actorController.gameObject.SetActive(true);

                // On display the actor faces a fixed 22 degree yaw and plays IDLE_01. When the
                // call comes through UpdatePreviewCharactorPos, the marker's rotation replaces
                // this right afterwards.
                info.playerActor.transform.rotation = Quaternion.identity;
                info.playerActor.transform.Rotate(0.0f, 22.0f, 0.0f);

                info.playerActor.actorController.SetAnimation(ActionKind.IDLE_01, 0, 0.1f, 0.0f, 0.0f);
            }            

            _playerActorList.Add(info);
        }

        return info;
    }

    /// <summary>
    /// Moves the character's preview actor onto the given slot marker, borrowing the actor first if
    /// needed.
    /// </summary>
    void UpdatePreviewCharactorPos(Transform trans, CharacterData charData)
    {
        playerActorInfo info = GetPlayerActorInfo(charData);
        info.playerActor.transform.position = trans.position;
        info.playerActor.transform.rotation = trans.rotation;
    }

    void HideSelectedCharacter(CharacterData charData)
    {
        playerActorInfo info = GetPlayerActorInfo(charData);
        HideSelectedCharacter(info);
    }

    /// <summary>
    /// Reverses GetPlayerActorInfo: it restores the saved pose, returns the actor to IDLE, and
    /// re-enables navigation and the saved active flag. It then drops the record, so the next
    /// selection borrows afresh. Null records are ignored.
    /// </summary>
    void HideSelectedCharacter(playerActorInfo actorInfo)
    {
        if (actorInfo == null)
        {
            return;
        }

        actorInfo.prevTransform.position = actorInfo.prevPosition;
        actorInfo.prevTransform.rotation = actorInfo.prevRotation;

        actorInfo.playerActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f, 0.0f, 0.0f);

        actorInfo.prevNavMeshAgent.enabled = true;
        actorInfo.prevTransform.gameObject.SetActive(actorInfo.prevActive);

        actorInfo.prevTransform = null;
        actorInfo.prevNavMeshAgent = null;
        actorInfo.playerActor = null;
        // Because the record is removed from _playerActorList here, any caller looping over that
        // list must go backwards, as ClearCharacterSlot does.
        _playerActorList.Remove(actorInfo);
    }

    /// <summary>
    /// Shows the friend actor FriendManager has found, after putting any previous friend actor
    /// back. The actor is added to the team manager and stood on friend marker 3, using the same
    /// save-then-change order as own actors.
    /// </summary>
    void UpdatePreviewFriendCharacter()
    {
        HideSelectedFriendCharacter();

        if (FriendManager.instance.searchedPlayerActor != null)
        {
            _friendActorInfo.playerActor = FriendManager.instance.searchedPlayerActor;

            GameManager.instance.currentGameModeController.teamManager.AddActor(0, _friendActorInfo.playerActor);

            _friendActorInfo.prevTransform = _friendActorInfo.playerActor.transform;
            _friendActorInfo.prevActive = _friendActorInfo.playerActor.actorController.gameObject.activeSelf;
            _friendActorInfo.prevPosition = _friendActorInfo.playerActor.transform.position;
            _friendActorInfo.prevRotation = _friendActorInfo.playerActor.transform.rotation;
            _friendActorInfo.prevNavMeshAgent = _friendActorInfo.playerActor.actorController.navMeshAgent;

            _friendActorInfo.prevNavMeshAgent.enabled = false;
            _friendActorInfo.playerActor.transform.gameObject.SetActive(true);

            _friendActorInfo.playerActor.transform.position = _friendTypeCharTrans[3].position;
            _friendActorInfo.playerActor.transform.rotation = _friendTypeCharTrans[3].rotation;

            _friendActorInfo.playerActor.actorController.SetAnimation(ActionKind.IDLE_01, 0, 0.0f, 0.0f, 0.0f);
        }
    }

    /// <summary>
    /// Restores the friend actor the same way HideSelectedCharacter does, and also clears
    /// FriendManager's accompany fields. It does nothing when no friend actor is shown.
    /// </summary>
    void HideSelectedFriendCharacter()
    {
        if (_friendActorInfo.playerActor != null)
        {
            _friendActorInfo.prevTransform.position = _friendActorInfo.prevPosition;
            _friendActorInfo.prevTransform.rotation = _friendActorInfo.prevRotation;

            _friendActorInfo.playerActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0.1f, 0.0f, 0.0f);

            _friendActorInfo.prevNavMeshAgent.enabled = true;
            _friendActorInfo.prevTransform.gameObject.SetActive(_friendActorInfo.prevActive);

            _friendActorInfo.prevTransform = null;
            _friendActorInfo.prevNavMeshAgent = null;
            _friendActorInfo.playerActor = null;

            FriendManager.instance.accompanyFriendID = string.Empty;
            FriendManager.instance.accompanyFriendInfo = null;
        }
    }

    /// <summary>
    /// Spawns the spawn effect prefab as a child of the given marker. It is called after a slot has
    /// been cleared.
    /// </summary>
    void ShowHideCharacterEffect(Transform trans)
    {
        GameObject prefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/Player/share/Select_SpawnFX_02");
        GameObject effectObj = NGUITools.AddChild(trans.gameObject, prefab);
    }

    /// <summary>
    /// 다크레어 출격 캐릭터 리스트 표시용
    /// </summary>
    void SetDarkLairCharacterList()
    {
        // The dark lair info is refreshed before its character list is read. Items are matched by
        // each entry's character data but filled from the whole entry.
        QuestManager questManager = QuestManager.instance;
        questManager.UpdateDarkLairValues();

        _previewCamera.gameObject.SetActive(true);
        SetLight(true);

        int totalItemCnt = 0;

        for (int i = 0; i < questManager.processDarkLairInfo.m_CharacterList.Count; i++)
        {
            CharSelectItem item = GetCharactertemIcon(questManager.processDarkLairInfo.m_CharacterList[i].m_CharacterData);
            item.UpdateCharData(questManager.processDarkLairInfo.m_CharacterList[i]);
            item.gameObject.SetActive(true);

            totalItemCnt++;
        }

        // Placeholders pad the list up to one less than the table's create-data count. With 9
        // table entries and 5 characters, i runs from 5 to 7 and adds 3 empty items, 8 in all.
        for (int i = totalItemCnt; i < TableManager.instance.GetTable<CharacterTable>().characterCreateDataList.Count - 1; ++i)
        {
            CharSelectItem item = GetCharactertemIcon(null, i);
            item.SetEmptySlot();
            item.gameObject.SetActive(true);
        }

        // Saved selections are reapplied only when no tutorial widget is showing. The grid is laid
        // out after all items are shown.
        if (GameManager.instance.IsTutorialWidgetActive() == false)
        {
            LoadSelectedPlayerData();
        }
        _gridObj.Reposition();
    }

    /// <summary>
    /// 플레이어 캐릭터 리스트 표시용
    /// </summary>
    void SetCharacterList()
    {
        // Same flow as SetDarkLairCharacterList, fed from the player's full character list.
        _previewCamera.gameObject.SetActive(true);
        SetLight(true);

        int totalItemCnt = 0;

        for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; ++i)
        {
            CharSelectItem item = GetCharactertemIcon(GameManager.instance.playerData.characterDataList[i]);
            item.UpdateCharData(GameManager.instance.playerData.characterDataList[i]);
            item.gameObject.SetActive(true);

            totalItemCnt++;
        }

        for (int i = totalItemCnt; i < TableManager.instance.GetTable<CharacterTable>().characterCreateDataList.Count - 1; ++i)
        {
            CharSelectItem item = GetCharactertemIcon(null, i);
            item.SetEmptySlot();
            item.gameObject.SetActive(true);
        }

        if (GameManager.instance.IsTutorialWidgetActive() == false)
        {
            LoadSelectedPlayerData();
        }
        _gridObj.Reposition();
    }

    CharSelectItem GetCharactertemIcon(CharacterData charData, int count = 0)
    {
        CharSelectItem obj = null;

		// With null data an existing hidden item is reused as a placeholder; otherwise items
		// match by guid. A new item is made only when none matches.
		if(charData == null)
        {
			for (int i = 0; i < _charSelectItemList.Count; ++i)
			{
				if (_charSelectItemList[i].gameObject.activeSelf == false)
				{
					obj = _charSelectItemList[i];
					break;
				}
			}
		}
		else
        {
			for (int i = 0; i < _charSelectItemList.Count; ++i)
			{
				// Placeholder items with no data are skipped.
				if (_charSelectItemList[i].GetCharData() == null || _charSelectItemList[i].GetCharData().guid != charData.guid) 
                {
					continue;
				}
				obj = _charSelectItemList[i];
				break;
			}
		}
        
        if (obj == null)
        {
			// A new item is created under the grid only when no match or hidden item exists. Its
			// click handler passes the item's own object to OnClickCharListItem and is added only
			// once.
			GameObject prefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/CharSelectItem", "None");
            GameObject slotObj = NGUITools.AddChild(_gridObj.gameObject, prefab);

			if (charData != null) 
            {
				slotObj.name = "CharIcon" + charData.classType;
			}

            obj = slotObj.GetComponent<CharSelectItem>();

            if (obj == null)
            {
                obj = slotObj.AddComponent<CharSelectItem>();
            }

            if (obj.clickBtn.onClick.Count == 0)
            {
                EventDelegate del = new EventDelegate(this, "OnClickCharListItem");
                del.parameters[0] = new EventDelegate.Parameter(slotObj);
                obj.clickBtn.onClick.Add(del);
            }

            _charSelectItemList.Add(obj);
        }

        return obj;
    }

    /// <summary>
    /// Null clears both leader labels. If the leader's status effect cannot be found, the labels
    /// keep whatever text they already had.
    /// </summary>
    void UpdateLeaderCharacterInfo(CharacterData charData)
    {
        if (charData == null)
        {
            _leaderSkillNameLabel.text = string.Empty;
            _leaderSkillDescLabel.text = string.Empty;
            return;
        }

        var promotionData = charData.GetPromotionData();
        var statusEffectData = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(promotionData.leaderStatusEffectID);
        if (statusEffectData != null)
        {
			_leaderSkillNameLabel.SetTextByLocalizedString(statusEffectData.nameStringId);
			_leaderSkillDescLabel.SetTextByLocalizedString(statusEffectData.descriptionStringId);
        }
    }
    #region OnClick CharSlotItem
    /// <summary>
    /// A click on an empty slot switches the window to the character list. A click on a filled slot
    /// goes through SetCharacterSlot, which finds the character already placed and removes it.
    /// </summary>
    public void OnClickCharSlotItem(GameObject obj)
    {
        CharSlotItem slotItem = obj.GetComponent<CharSlotItem>();
        if(slotItem.GetCharData() == null)
        {
            _windowTeam.SetListType(WindowTeam.ListType.CHARACTER);
        }
        else
        {
            SetCharacterSlot(slotItem.GetCharData());
        }
    }

    #endregion

    #region OnClick CharListItem
    /// <summary>
    /// Ignores items that cannot be selected and placeholders without data.
    /// </summary>
    public void OnClickCharListItem(GameObject obj)
    {
        CharSelectItem item = obj.GetComponent<CharSelectItem>();

        if (item.IsPossableSelect() == false || item.GetCharData() == null)
        {
            return;
        }

		// In the colosseum, once the selected count reaches the party limit, only already-selected
		// characters get through, so a full party can still drop members. With a limit of 2 and
		// two picked, a click on a third character returns here.
		if (_TeamSelectType == WindowTeam.TeamSelectType.COLOSSEUM)
		{
			var coloData = TableManager.instance.GetTable<ColosseumTable>().GetColosseumData(ColosseumManager.Instance.selectedColossumID);
			var selectedCNT = GetSelectedSlotCount();
			if (selectedCNT >= coloData.PartyMemberLimit)
			{
				if (IsCharacterSelected(item.GetCharData()) == false)
				{
					return;
				}
            }
		}

        // true marks this as a fresh click, so adding the character plays its selection voice.
        SetCharacterSlot(item.GetCharData(), true);
    }

    // 캐릭터를 강제로 셀렉트 해주는 함수입니다 주로 튜토리얼용으로 일단 스캔이며, 추후 활용요청이 있을수도 있으니 기존 함수들과 나누어두겠습니다.
    public void ForceSelectCharListItem(CharacterData cd)
    {
        // Goes through the same checks as a user click, so the colosseum limit still applies. Only
        // the first selectable match is clicked.
        for (int i = 0; i < _charSelectItemList.Count; ++i)
        {
            if (_charSelectItemList[i].GetCharData() != null && _charSelectItemList[i].GetCharData().guid == cd.guid 
                && _charSelectItemList[i].IsPossableSelect())
            {
                // 강제 호출입니다.
                OnClickCharListItem(_charSelectItemList[i].gameObject);
                break;
            }
        }
    }


	#endregion

    /// <summary>
    /// Toggles the character: if it is not in a slot it fills the first empty one, and if it is, it
    /// is cleared. A new character with no empty slot left shows the slot-full toast and changes
    /// nothing.
    /// </summary>
    void SetCharacterSlot(CharacterData charData, bool bNewCharacterClick = false)
    {
        CharSlotItem[] slotItemList = GetSlotItemList();
        int index = GetEquipCharSlotIndex(charData, slotItemList);
        if (index == -1 && IsFindEmptyCharSlot(slotItemList) == false)
        {
			Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_CharacterSlotFull"));
            return;
        }

        // The list icon's selected state is updated before the slots change: selected when adding,
        // deselected when removing.
        UpdateCharacterSelectItem(charData, (index == -1));

        if (index == -1)
        {
            SetCharSlotData(charData, slotItemList);

            if (bNewCharacterClick == true)
            {
                // The voice plays only when a character is added through a click; removal is
                // silent.
                CharacterCreateData data = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(charData.classType);
                if (data != null)
                {
                    SoundManager.instance.PlayCharacterSound(charData.classType, data.selectedVoice);
                }
            }
        }
        else
        {
            ClearCharSlotData(index, slotItemList);
        }
    }

    /// <summary>
    /// Only the first icon with a matching guid is updated. Placeholders are skipped.
    /// </summary>
    void UpdateCharacterSelectItem(CharacterData charData, bool isSelect)
    {
        for (int i = 0; i < _charSelectItemList.Count; ++i)
        {
            if (_charSelectItemList[i].GetCharData() == null || _charSelectItemList[i].GetCharData().guid != charData.guid) continue;

            _charSelectItemList[i].SetSelect(isSelect);
            break;
        }
    }

    /// <summary>
    /// 캐릭터 옵션 슬롯 아이템을 정렬 한다.
    /// </summary>
    /// <returns>현재 비어 있는 슬롯 물리적 위치(-1:모두 정상  ex)1:슬롯 1번위치 비어이음)</returns>
    int UpdateCharSlotPosition(CharSlotItem[] slotList)
    {
        // Packs filled slots to the front within the first CharacterSlotCnt slots, moving each
        // preview actor with its character. For [A, empty, C], C moves to slot 1 and 2 is
        // returned. For [empty, B, C], B moves to 0, then C to 1, and 2 is returned. Leader labels
        // are refreshed from slot 0 afterwards.
        int empytPosition = -1;

        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); ++i)
        {            
            if (slotList[i].IsEmptySlot() == false) 
            {
                continue;
            }

            for (int m = i + 1; m < StaticFunction.CharacterSlotCnt(); ++m)
            {
                if (slotList[m].IsEmptySlot())
                {
                    continue;
                }
                
                slotList[i].UpdateSlotData(slotList[m].GetCharData());
                // The source slot is emptied right after the copy, so the outer loop later sees it
                // as a gap and fills it from further right.
                slotList[m].SetEmptySlot();

                empytPosition = m;

                UpdatePreviewCharactorPos(slotList[i].slotPreviewTransform, slotList[i].GetCharData());

                break;
            }
        }

        UpdateLeaderCharacterInfo(slotList[TEAM_LEADER_SLOT_INDEX].GetCharData());

        return empytPosition;
    }

    /// <summary>
    /// 이미 출격목록에 있는지 확인
    /// </summary>
    int GetEquipCharSlotIndex(CharacterData charData, CharSlotItem[] slotList)
    {
        // Returns the index of the slot holding this guid, or -1. Empty slots are skipped before
        // their data is read.
        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); ++i)
        {
            if (slotList[i].IsEmptySlot())
            {
                continue;
            }
            if (slotList[i].GetCharData().guid == charData.guid)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the default key for the normal slot set or when the friend slot is empty. Otherwise
    /// it returns the chosen friend's guid.
    /// </summary>
    public PlayerKeyType GetSelectedFriendGuid()
    {
		if(_CharacterSlotType == WindowTeam.CharacterSlotType.NORMAL) 
		{
            return PlayerKeyType.DefaultValue;
        }

        FriendManager.FriendInfo info = _friendTypeCharSlotItem[FRIEND_SLOT_INDEX].GetFriendInfo();
        if (info == null)
        {
            return PlayerKeyType.DefaultValue;
        }

		return info.guid;
    }

    /// <summary>
    /// Slot 0 of the active set is the leader. Returns its guid, or the default key when the slot
    /// is empty.
    /// </summary>
    public CharacterKeyType GetSelectedLeaderGuid()
    {
        CharSlotItem[] slotList = GetSlotItemList();
        if (slotList[TEAM_LEADER_SLOT_INDEX].IsEmptySlot())
        {
            return CharacterKeyType.DefaultValue;
        }

        return slotList[TEAM_LEADER_SLOT_INDEX].GetCharData().guid;
    }

    /// <summary>
    /// Fills the caller's list with the guids of filled slots in slot order, leader first. A null
    /// list is ignored; otherwise the old content is cleared first.
    /// </summary>
    public void GetSelectedGuidListData(List<CharacterKeyType> outList)
    {
        if (outList == null)
        {
            return;
        }
        outList.Clear();

        CharSlotItem[] slotList = GetSlotItemList();
        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); i++)
        {
            if (slotList[i].IsEmptySlot())
            {
                continue;
            }

            CharacterKeyType guid = slotList[i].GetCharData().guid;
            outList.Add(guid);
        }
    }

    /// <summary>
    /// Every slot query goes through here, so the active set follows the type given to the last
    /// InitCharacterSlot call.
    /// </summary>
    CharSlotItem[] GetSlotItemList()
    {
		if(_CharacterSlotType == WindowTeam.CharacterSlotType.NORMAL) 
		{
            return _nomalTypeCharSlotItem;
        }
        else
        {
            return _friendTypeCharSlotItem;
        }
    }

    /// <summary>
    /// True when none of the first CharacterSlotCnt slots holds a character.
    /// </summary>
    public bool IsAllEmptyCharSlot()
    {
        CharSlotItem[] slotList = GetSlotItemList();

        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); i++)
        {
            if (slotList[i].IsEmptySlot() == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts filled slots among the first CharacterSlotCnt. The colosseum party limit is checked
    /// against this count.
    /// </summary>
    public int GetSelectedSlotCount()
    {
        int returnValue = 0;

        CharSlotItem[] slotList = GetSlotItemList();

        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); i++)
        {
            if (slotList[i].IsEmptySlot() == false)
            {
                returnValue++;
            }
        }

        return returnValue;
    }

    bool IsFindEmptyCharSlot(CharSlotItem[] slotList)
    {
        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); ++i)
        {
            if (slotList[i].IsEmptySlot())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The actor is put back while the slot still holds its data; only then is the slot emptied and
    /// compacted. The effect plays where a gap remains. Clearing A from [A, B, C] leaves the gap at
    /// slot 2; clearing B from [A, B, empty] moves nothing, so the cleared index 1 is used.
    /// </summary>
    void ClearCharSlotData(int index, CharSlotItem[] slotList)
    {
        HideSelectedCharacter(slotList[index].GetCharData());

        slotList[index].UpdateSlotData(null);
        int emptyPos = UpdateCharSlotPosition(slotList);
        if (emptyPos == -1)
        {
            emptyPos = index;
        }
        ShowHideCharacterEffect(slotList[emptyPos].slotPreviewTransform);
    }

    /// <summary>
    /// 슬롯에 캐릭터 정보를 표시한다.
    /// </summary>
    void SetCharSlotData(CharacterData charData, CharSlotItem[] slotList)
    {
        // Puts the character into the first empty slot across the whole array and moves its actor
        // onto that slot's marker. It refreshes the leader text when the slot is slot 0 and plays
        // the slot effect. A null array is ignored.
        if (slotList == null)
        {
            return;
        }

        for (int i = 0; i < slotList.Length; i++)
        {
            if (slotList[i].IsEmptySlot() == false)
            {
                continue;
            }

            slotList[i].UpdateSlotData(charData);
            UpdatePreviewCharactorPos(slotList[i].slotPreviewTransform, charData);

            if (i == TEAM_LEADER_SLOT_INDEX)
            {
                UpdateLeaderCharacterInfo(charData);
            }
            slotList[i].PlayEffect();

            break;
        }
    }

    /// <summary>
    /// 친구리스트 팝업에서 선택된 아이템 처리
    /// </summary>
    public void UpdateFriendCharSlotData(FriendManager.FriendInfo info)
    {
        // Acts only in the FRIEND_ADD slot type. Picking the friend already in the slot empties it
        // and restores the friend actor. Picking another friend replaces the current one and asks
        // FriendManager to load that friend's character, with UpdatePreviewFriendCharacter as the
        // callback.
        if (_CharacterSlotType != WindowTeam.CharacterSlotType.FRIEND_ADD)
        {
            return;
        }

        if (_friendTypeCharSlotItem[FRIEND_SLOT_INDEX].GetFriendInfo() != null && _friendTypeCharSlotItem[FRIEND_SLOT_INDEX].GetFriendInfo().guid == info.guid)
        {
            _friendTypeCharSlotItem[FRIEND_SLOT_INDEX].UpdateFriendSlotData(null);
            HideSelectedFriendCharacter();
            FriendManager.instance.InitAccompanyFriend();
        }
        else
        {
            _friendTypeCharSlotItem[FRIEND_SLOT_INDEX].UpdateFriendSlotData(info);
            if (info != null)
            {
                _friendTypeCharSlotItem[FRIEND_SLOT_INDEX].PlayEffect();
            }

            HideSelectedFriendCharacter();
            FriendManager.instance.LoadFriendCharacter(info.userID, UpdatePreviewFriendCharacter);

            // The accompany fields are set after HideSelectedFriendCharacter, which clears them.
            // In the reverse order the new choice would be wiped.
            FriendManager.instance.accompanyFriendID = info.userID;
            FriendManager.instance.accompanyFriendInfo = info;
        }
    }

    /// <summary>
    /// Button handler for the friend slot, passed straight on to the window.
    /// </summary>
    public void OnShowPopFriendList(GameObject obj)
    {
        _windowTeam.OnShowPopFriendList(obj);
    }

    /// <summary>
    /// Checks only the first CharacterSlotCnt slots of the active set, by guid.
    /// </summary>
    public bool IsCharacterSelected(CharacterData charData)
    {
        CharSlotItem[] slotList = GetSlotItemList();

        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); ++i)
        {
            if (slotList[i].IsEmptySlot())
            {
                continue;
            }

            if (slotList[i].GetCharData().guid != charData.guid) 
            {
                continue;
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// 출격 캐릭터 선택 성공해서 넘어가면서 슬롯을 초기화 시킨다.
    /// </summary>
    public void ClearCharacterSlot()
    {
        // Tears down the preview when leaving the window. It hides the camera and hands the
        // remembered look-at point back to the 3D camera. It then returns every borrowed actor and
        // the friend actor, empties the filled slots and restores the lighting.
        _previewCamera.gameObject.SetActive(false);
        CameraController.camera3d.SetCharacterPreviewOff(_prevLookAt);

        // Iterates backwards because HideSelectedCharacter removes each record from
        // _playerActorList.
        for (int i = _playerActorList.Count - 1; i >= 0; i--)
        {
            HideSelectedCharacter(_playerActorList[i]);
        }

        HideSelectedFriendCharacter();

        CharSlotItem[] slotList = GetSlotItemList();
        for (int i = 0; i < slotList.Length; i++)
        {
            if (slotList[i].IsEmptySlot())
            {
                continue;
            }
            slotList[i].SetEmptySlot();
        }
        SetLight(false);
    }
    
    public void SaveSelectedPlayerData()
    {
        // The list returned for the current team select type is cleared and refilled in slot
        // order. Nothing is assigned back, so that returned list object itself carries the saved
        // party.
        List<CharacterKeyType> charList = GameManager.instance.questManager.GetSelectedPartyCharacter(_TeamSelectType);

        charList.Clear();

        CharSlotItem[] slotList = GetSlotItemList();

        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); i++)
        {
            if (slotList[i].IsEmptySlot())
            {
                continue;
            }

            charList.Add(slotList[i].GetCharData().guid);
        }
    }

    /// <summary>
    /// Replays each saved guid through SetCharacterSlot, which toggles, so a guid already in a slot
    /// is removed rather than added again. Guids that playerData cannot resolve are skipped. Each
    /// add also plays the selection voice.
    /// </summary>
    public void LoadSelectedPlayerData()
    {
        CharacterData charData = null;

        List<CharacterKeyType> charList = GameManager.instance.questManager.GetSelectedPartyCharacter(_TeamSelectType);

        for (int i = 0; i < charList.Count; i++)
        {
            CharacterKeyType guid = charList[i];

            charData = GameManager.instance.playerData.GetCharacterData(guid);
            if (charData == null)
            {
                continue;
            }

			switch( _TeamSelectType )
			{
				case WindowTeam.TeamSelectType.NOMAL:
					break;
				// For dark lair, a saved character is skipped when its list icon reports that it
				// cannot be selected. If no icon matches, the character is still placed.
				case WindowTeam.TeamSelectType.DARK_LAIR:
					{
						bool bSelect = true;
                        for (int j = 0; j < _charSelectItemList.Count; ++j)
                        {
                            if (_charSelectItemList[j].GetCharData() == null || _charSelectItemList[j].GetCharData().guid != charData.guid)
                            {
                                continue;
                            }
                            bSelect = _charSelectItemList[j].IsPossableSelect();
                            break;
                        }
                        if (bSelect == false)
                        {
                            continue;
                        }
					}
					break;
				case WindowTeam.TeamSelectType.COLOSSEUM:
					break;
			}

            SetCharacterSlot(charData, true);
        }
    }

    /// <summary>
    /// Re-reads the orientation-dependent container and markers; the getters also switch the active
    /// variant. Each slot is pointed at its new marker, and the actors, the friend actor and the
    /// camera are moved. Finally the slot grids are resized.
    /// </summary>
    public void OnOrientationChanged()
    {
        GameObject obj = null;
        Transform[] trans = null;
        if (_CharacterSlotType == WindowTeam.CharacterSlotType.NORMAL)
        {
            obj = _normalTypeSlotObj;
            trans = _normalTypeCharTrans;
        }
        else
        {
            obj = _friendTypeSlotObj;
            trans = _friendTypeCharTrans;
        }

        CharSlotItem[] slotList = GetSlotItemList();
        for (int i = 0; i < StaticFunction.CharacterSlotCnt(); i++)
        {
            slotList[i].SetPreviewTransform(trans[i]);
            if (slotList[i].IsEmptySlot())
            {
                continue;
            }
            UpdatePreviewCharactorPos(slotList[i].slotPreviewTransform, slotList[i].GetCharData());
        }
        // When a friend actor is shown, it goes to friend marker 3 whatever the slot type.
        if (_friendActorInfo.playerActor != null)
        {
            _friendActorInfo.playerActor.transform.position = _friendTypeCharTrans[3].position;
            _friendActorInfo.playerActor.transform.rotation = _friendTypeCharTrans[3].rotation;

        }

        if (_previewCamera != null)
        {
            _previewCamera.transform.position = _cameraTrans.position;
            _previewCamera.transform.rotation = _cameraTrans.rotation;
            // Same field of view rule as InitPreview; for example, a UI root height of 960 gives
            // 20 + 240 / 40 = 26 degrees.
            if (RotationManager.Instance.isLandscape)
            {
                _previewCamera.fieldOfView = 20.0f + (RotationManager.Instance.uirootHeight - 720) / 40.0f;
            }
            else
            {
                _previewCamera.fieldOfView = 20.0f;
            }
        }

        if (_charSlotObjList == null)
        {
            return;
        }
        // Grid cell widths are set per orientation for both slot containers. Both grids are then
        // laid out again so the slots take up the new spacing.
        if (RotationManager.Instance.isLandscape)
        {
            _charSlotObjList[0].GetComponent<UIGrid>().cellWidth = 190.0f;
            _charSlotObjList[1].GetComponent<UIGrid>().cellWidth = 145.0f;
        }
        else
        {
            _charSlotObjList[0].GetComponent<UIGrid>().cellWidth = 230.0f;
            _charSlotObjList[1].GetComponent<UIGrid>().cellWidth = 180.0f;
        }
        for (int i = 0; i < _charSlotObjList.Length; i++)
        {
            _charSlotObjList[i].GetComponent<UIGrid>().Reposition();
        }
    }
}
