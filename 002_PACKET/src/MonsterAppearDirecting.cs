/*
 * Runs a boss-appearance cutscene. Init locks touch, records fog, darkens the environment, stops
 * all AI and calls ActivateAllActors with false. It then swaps the main camera for a prefab camera
 * placed at the monster's spawn trigger and shows a name label. The cutscene camera's
 * MonsterAppearCam.BackToGame calls Destroy, which reverses these steps, notifies the current mode
 * controller and fires an end event. Destroy reads _monsterActor and _gameCamera, so Init must
 * have set them first.
 */
using UnityEngine;

public class MonsterAppearDirecting
{
    /// <summary>
    /// Main camera disabled during the cutscene; Destroy re-enables it.
    /// </summary>
    private Camera _gameCamera;
    private MonsterActor _monsterActor;

    /// <summary>
    /// Both objects stay null when not created and are nulled again by Destroy, which is what the
    /// null guards in OnOrientationChanged and Destroy rely on.
    /// </summary>
    MonsterAppearCam _monsterAppearCam;
    GameObject _monsterAppearUi;

    /// <summary>
    /// Fog setting captured before the cutscene turns fog off, so Destroy can restore it.
    /// </summary>
    private bool prevFogState;

    public void Init(int missionID, string zoneInfoName, MonsterActor monsterActor)
    {
        GameUtility.LockTouch(true);

        prevFogState = RenderSettings.fog;
        EnvironmentScript.Instance.EnvironmentToDark(true);

        GameManager.instance.currentGameModeController.teamManager.StopAllAi();
        this._monsterActor = monsterActor;

        // Destroy makes the matching call with true.
        GameManager.instance.currentGameModeController.teamManager.ActivateAllActors(this._monsterActor, false);

        var monsterAppearInfo = TableManager.instance.GetTable<MonsterAppearTable>().SearchMonsterAppearInfo(missionID, zoneInfoName, monsterActor.monsterId);

        if( monsterAppearInfo == null )
        {
            //현재 몬스터를 호출하는 존 이름과 데이터 베이스에 등록 되어 있는 존 이름이 다를 수 있다.
            monsterAppearInfo = TableManager.instance.GetTable<MonsterAppearTable>().SearchMonsterAppearInfo(0, string.Empty, "FallBack");
        }

        var cameraPrefabName = monsterAppearInfo.cameraName;
        var uiPrefab = monsterAppearInfo.uiPrefabName;

        if(string.IsNullOrEmpty(uiPrefab) == true)
        {
            uiPrefab = "UI/ScreenUI/Screen_Encounter";
        }

        // appearText acts only as a switch: when it is non-empty the format comes from the default
        // string entry; otherwise "{0}" yields the localized name unchanged.
        var monsterAppearText = "{0}";
        if(string.IsNullOrEmpty(monsterAppearInfo.appearText) == false)
        {
            monsterAppearText = TableManager.instance.GetStringData("GameUI_Monster_Appear_Default");
        }

        var bossName = monsterActor.monsterStat.monsterNameStringId;
        var monsterName = string.Format(monsterAppearText,
                                        TableManager.instance.GetStringData(bossName));


        if(null != MissionClearQuestHud.instance)
        {
            MissionClearQuestHud.instance.ShowGameUI(false);
        }

        // Taken before the main camera is disabled; it is reparented under the cutscene camera
        // below and put back by ResetAudioListener in Destroy.
        var audioListenerTransfrom = CameraController.camera3d.audioListenerTransfrom;

        _gameCamera = Camera.main;
        _gameCamera.gameObject.SetActive(false);

        GameObject monsterAppearCamPrefab = null;

        var prefabLePath = "MonsterAppearCams/" + cameraPrefabName;

        if(GameManager.instance.useBundleMonster)
        {
            monsterAppearCamPrefab = ABDownloader.Instance.GetLoadedAsset<GameObject>(prefabLePath);
        }
        else
        {
            monsterAppearCamPrefab = jRes.LoadData<GameObject>(prefabLePath);
        }

        if(monsterAppearCamPrefab != null)
        {
            GameObject monsterAppearCamObj = GameObject.Instantiate(monsterAppearCamPrefab) as GameObject;
            
            if(monsterAppearCamObj != null)
            {
                // Wrapper placed at the spawn trigger's pose; Destroy removes the camera through
                // transform.parent, which deletes this wrapper together with the camera.
                GameObject monsterCamDirecting = new GameObject();
                monsterCamDirecting.name = "MonsterCameraDirecting";

                monsterCamDirecting.transform.localPosition = monsterActor.spawnedTrigger.position;
                monsterCamDirecting.transform.localRotation = monsterActor.spawnedTrigger.rotation;
                monsterCamDirecting.transform.localScale = Vector3.one;

                monsterAppearCamObj.transform.parent = monsterCamDirecting.transform;
                monsterAppearCamObj.transform.localPosition = Vector3.zero;
                // Turned 180 degrees about the wrapper's up axis, so the camera's forward is the
                // opposite of the trigger's forward.
                monsterAppearCamObj.transform.localRotation = Quaternion.Euler(0, 180, 0);
                monsterAppearCamObj.transform.localScale = Vector3.one;

                _monsterAppearCam = monsterAppearCamObj.GetComponent<MonsterAppearCam>();

                _monsterAppearCam.Init(this);

                var cameraComponent = _monsterAppearCam.GetComponentInChildren<Camera>();
                var audioListener = cameraComponent.GetComponent<AudioListener>();

                // Removes the prefab's own listener so the reparented game listener is the one
                // that hears the scene.
                if (null != audioListener)
                    MonoBehaviour.Destroy(audioListener);

                audioListenerTransfrom.parent = _monsterAppearCam.transform;
                audioListenerTransfrom.localPosition = Vector3.zero;
                // Since the camera faces opposite the trigger, negating its forward points the
                // listener along the trigger's forward, e.g. a trigger facing +Z gives a listener
                // facing +Z.
                audioListenerTransfrom.forward = _monsterAppearCam.transform.forward * -1;
                
                if( cameraComponent != null )
                {
                    LetterBox.instance.ApplyCamera(cameraComponent);
                }
            }

            var monsterAppearUiPrefab = jRes.LoadData<GameObject>(uiPrefab);

            if(monsterAppearUiPrefab != null)
            {
                this._monsterAppearUi = GameObject.Instantiate(monsterAppearUiPrefab) as GameObject;
                
                if(this._monsterAppearUi != null)
                {
                    // Parented under MissionClearQuestHud.instance when it exists; otherwise the
                    // UI stays at the scene root.
                    this._monsterAppearUi.transform.parent = (null != MissionClearQuestHud.instance) ? MissionClearQuestHud.instance.transform : null;
                    this._monsterAppearUi.transform.localRotation = Quaternion.identity;
                    this._monsterAppearUi.transform.localPosition = Vector3.zero;
                    this._monsterAppearUi.transform.localScale = Vector3.one;
                    
                    UILabel bossNameComponent = this._monsterAppearUi.transform.Find("BossName").GetComponent<UILabel>();
                    bossNameComponent.text = monsterName;
                }
            }

            // Fog is turned off only when the camera prefab loaded; Destroy restores the value
            // recorded in Init.
            RenderSettings.fog = false;

            // Applies the orientation settings once now; later orientation changes must call this
            // method again.
            OnOrientationChanged();
        }
        else
        {
            // Without a camera prefab the cutscene ends at once; _gameCamera is already set, so
            // Destroy can still re-enable it.
            this.Destroy();
        }
    }

    /// <summary>
    /// Landscape gives a 25-degree field of view and a label at the origin. Portrait gives 60
    /// degrees and moves the label to (-230, -120, 0) in its parent's space. After Destroy both
    /// fields are null, so this changes nothing.
    /// </summary>
    public void OnOrientationChanged()
    {
        if( null != this._monsterAppearCam )
        {
            var camera = this._monsterAppearCam.GetComponentInChildren<Camera>();

            if( camera != null )
            {
                camera.fieldOfView = ( RotationManager.Instance.isLandscape ? 25 : 60 );
            }
        }

        if( null != this._monsterAppearUi )
        {
            this._monsterAppearUi.transform.localPosition =  RotationManager.Instance.isLandscape ? Vector3.zero : new Vector3(-230.0f, -120.0f, 0.0f);
        }
    }

    /// <summary>
    /// Removes the cutscene objects, restores the HUD, idles the monster, reactivates actors and
    /// AI, re-enables the main camera and listener, and restores fog before unlocking touch. It
    /// then notifies the mode controller and fires the end event. A second call skips the object
    /// removal but repeats every other step, including the event.
    /// </summary>
    public void Destroy()
    {
        if (null != this._monsterAppearCam)
        {
            MonoBehaviour.Destroy(this._monsterAppearCam.transform.parent.gameObject);
            this._monsterAppearCam = null;
        }

        if (null != this._monsterAppearUi)
        {
            MonoBehaviour.Destroy(this._monsterAppearUi);
            this._monsterAppearUi = null;
        }

        if(null != MissionClearQuestHud.instance)
        {
            MissionClearQuestHud.instance.ShowGameUI();
        }



        // Puts the monster back into its IDLE action as gameplay resumes.
        this._monsterActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0f, null, null, true, true);
        GameManager.instance.currentGameModeController.teamManager.ActivateAllActors(this._monsterActor, true);
        GameManager.instance.currentGameModeController.teamManager.StartAllAi();
        EnvironmentScript.Instance.EnvironmentToDark(false);

        _gameCamera.gameObject.SetActive(true);

        if(null != CameraController.camera3d)
        {
            CameraController.camera3d.ResetAudioListener();
        }
        RenderSettings.fog = prevFogState;

        GameUtility.LockTouch(false);

        // Tutorial mode notifies TutorialBattleModeController; every other mode tries
        // MissionClearQuestModeController. If the cast fails, no callback runs, but the event
        // below still fires.
        if( GameManager.instance.currentGameMode == GameManager.GameMode.DRAGON_TUTORIAL_IS_DEPRECATED )
        {
            TutorialBattleModeController controller = GameManager.instance.currentGameModeController as TutorialBattleModeController;
            if( controller != null )
            {
                controller.OnEndBossAppearDirecting();
            }
        }
        else
        {
            MissionClearQuestModeController quester = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
            if(null != quester)
            {
                quester.OnEndBossAppearDirecting();
            }
        }

        EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_END_BOSS_DIRECTING");
    }
}
