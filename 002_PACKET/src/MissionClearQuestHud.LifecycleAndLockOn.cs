/*
 * Runs the mission HUD's lifecycle: Start builds pooled widgets and the hidden lock-on indicator,
 * LateUpdate refreshes every HUD element and the time-attack timer once the UI is loaded, and
 * OnDestroy and OnApplicationPause handle teardown and the restart screen. The lock-on marker and
 * target frame both live under one "LockOn" folder that whichever loader runs first creates; the
 * Get methods reuse those children by name or load new ones. Hit-me markers are pooled under
 * folderHitMeUi and reused when inactive, and emotion objects are cached by resource path.
 */
using System;
using UnityEngine;

public partial class MissionClearQuestHud : BattleHud
{
    #region init

    void Start()
    {
        // The numbers are how many pooled widgets of each kind are created up front.
        LoadDamageNumber(10);
        LoadDamageNumberArmy(10);
        LoadImmune(5);

        // LoadLockOn must run before LoadLockOnTargetUI: GetLockOn only inspects the folder's
        // first child, so the lock-on marker has to be child 0. SetLockOff then hides both.
        LoadLockOn();
        LoadLockOnTargetUI();
        SetLockOff();

        RefreshDropGoldLabel();
        RefreshDropItemLabel();

        SetIgnoreRestartUI(true);

        LuaScriptManager.Instance.OnInitializeUI("HUD_MISSION");

        m_fLateTime = 0f;

        showBossHPBar = true;

        // Invoking the handler right after subscribing applies the current orientation at once;
        // OnDestroy unsubscribes so the manager keeps no reference to a destroyed HUD.
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();
    }

    /// <summary>
    /// Shows or hides the damage widgets and the combo box together, both driven by the same flag.
    /// </summary>
    public void StartPreloadUi(Vector3 pos, bool start)
    {
        ShowAllDamageUi(pos, start);
        screenComboUi.Find("ComboBox").gameObject.SetActive(start);
    }

    #endregion

    #region update

    void LateUpdate()
    {
        // Nothing is refreshed until the UI has finished loading.
        if (_uiLoaded == false)
            return;

        var deltaTime = Time.deltaTime;

        UpdateHp(deltaTime);
        UpdateStamina(deltaTime);
        UpdateSp(deltaTime);
        UpdateDirectionArrow();
        UpdateBubbleText(deltaTime);
        UpdateMonsterHpScreenPos();
        UpdateArmyHpScreenPos();
        UpdateMonsterPartsScreenPos();
        UpdateBattlePotion();
        UpdateScreenBlind(deltaTime);
        UpdateBossUI();
        UpdateDefenseTargetHP();
        UpdateLockOn();
        UpdateEmoticonShow(deltaTime);
        UpdateTextBalloonScreenPos();
        UpdatePlayerNameScreenPos();
        UpdateAdventurePoint();
        UpdateBuffIcon();

        // _timeId of -1 means no time-attack timer is running.
        if (_timeId > -1)
        {
            if (GameManager.instance.questManager.IsClearMission() == true)
            {
                // Removing the timer and resetting _timeId to -1 makes this clear branch run only
                // once.
                TimerManager.instance.RemoveTimer(_timeId);
                _timeId = -1;

                var type = GameManager.instance.questManager.GetTimeAttack();
                // Only TimeAttack2, TimeAttack3 and TimeAttack5 are completed here; any other rank
                // type is ignored.
                if (type != QuestRankType.None)
                {
                    switch (type)
                    {
                        case QuestRankType.TimeAttack2:
                            GameManager.instance.questManager.CompleteQuestRankType(QuestRankType.TimeAttack2, true);
                            break;

                        case QuestRankType.TimeAttack3:
                            GameManager.instance.questManager.CompleteQuestRankType(QuestRankType.TimeAttack3, true);
                            break;

                        case QuestRankType.TimeAttack5:
                            GameManager.instance.questManager.CompleteQuestRankType(QuestRankType.TimeAttack5, true);
                            break;
                    }
                }
            }
            else
            {
                // While mission time cannot accumulate, the end time is pushed back by this
                // frame's elapsed time, so the countdown holds still.
                if (QuestManager.instance.CanAccumulateMissionTime() == false)
                    TimerManager.instance.AddEndTime(_timeId, deltaTime);
                UpdateTimeAttackTimer(TimerManager.instance.GetEndTime(_timeId));
            }
        }

        // Shows the AI-switch cooldown in tenths, rounded up: a gap of 2.37 gives (int)23.7 = 23,
        // times 0.1 is 2.3, plus 0.1 shows 2.4; a gap of 0.05 shows 0.1. The label hides once the
        // gap reaches zero.
        var changeAiTypeCountImage = screenAiUi.FindChild("BtnAtk/Count").gameObject;
        if (0 < changeAiTypeTimeGap)
        {
            changeAiTypeTimeGap -= deltaTime;
            if (false == changeAiTypeCountImage.activeSelf)
                changeAiTypeCountImage.SetActive(true);
            changeAiTypeCountImage.GetComponent<UILabel>().text = ((float)((int)(changeAiTypeTimeGap*10.0f) * 0.1f) + 0.1f).ToString();
        }
        else if (changeAiTypeCountImage.activeSelf)
            changeAiTypeCountImage.SetActive(false);            
    }
    #endregion

    void OnDestroy()
    {
        m_bUpdateGold = false;

        // Clears the static reference so nothing reaches this destroyed HUD through it.
        instance = null;

        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;

        ClearAllPlayerName();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // While restart UI is ignored, pause and resume have no effect at all.
        if (_ignoreRestartUI == true)
            return;

        // At max adventure points the restart window's timer text is blanked; otherwise, on resume
        // only, the timer is reset and fresh points are requested from the server.
        if (GameManager.instance.playerData.IsMaxAdventurePoint() == true)
        {
            var restartLabel = screenRestartUi.transform.Find("Window/KeyCountBox/TimerBox/Label_Time").GetComponent<UILabel>();
            restartLabel.text = string.Empty;
        }
        else if (pauseStatus == false)
        {
            m_fLateTime = 0;

            MetaNetworkManager.SendPlayerAP(OnRecvPlayerAP);
        }

        // Everything below runs only when the app is paused.
        if (pauseStatus == false)
            return;

        if (WindowManager.instance.IsActiveWindow<WindowScreenShot>()) 
            return;

        // If the restart window is already showing it is left as is.
        bool restartUIActivationState = screenRestartUi.gameObject.activeSelf;

        if (restartUIActivationState.Equals(true))
        {
            return;
        }
        
        // The window is shown and then hidden again unless TimerManager.pauseTime is true, so it
        // stays up only while game time is paused.
        ShowRestartUI(true);
        if (true == TimerManager.instance.pauseTime)
            return;

        ShowRestartUI(false);
    }

    #region lockon ui

    /// <summary>
    /// 락온 UI 레쥴드
    /// </summary>
    /// <returns>The lock on.</returns>
    private GameObject LoadLockOn()
    {
        GameObject ori = null;
        GameObject clone = null;

        // The debug variant also hands its UILabel to GameTestProperty.DebugAILabel. GetLockOn
        // looks for the name with the _Debug suffix in that case.
        if (GameTestProperty.bDebugAILabel)
        {
            string path = "UI/ShowUI/Show_LockOn_Debug";

            ori = jRes.LoadData<GameObject>(path);
            if ((clone = (GameObject)Instantiate(ori)) == null)
                return null;

            GameTestProperty.DebugAILabel = clone.transform.GetComponentInChildren<UILabel>() as UILabel;
        }
        else
        {
            ori = jRes.LoadData<GameObject>("UI/ShowUI/Show_LockOn");
            if ((clone = (GameObject)Instantiate(ori)) == null)
                return null;
        }



        // The folder is made on first use and shifted by minus half the UI root size, so its
        // origin is the bottom-left corner and viewport coordinates scaled to screen size can be
        // used as local positions.
        if (_folderLockOnUi == null)
        {
            GameObject lockOnUi = new GameObject("LockOn");
            lockOnUi.layer = LayerMask.NameToLayer("UI");
            _folderLockOnUi = lockOnUi.transform;
            _folderLockOnUi.parent = this.transform;
            _folderLockOnUi.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f, -RotationManager.Instance.uirootHeight * 0.5f, 0.0f);
            _folderLockOnUi.localRotation = Quaternion.identity;
            _folderLockOnUi.localScale = Vector3.one;
        }


        // Instantiate appends "(Clone)" to the name; restoring the prefab name keeps the name
        // lookups in GetLockOn and GetLockOnTargetUI working.
        clone.name = ori.name;
        clone.transform.parent = _folderLockOnUi;
        clone.transform.localScale = ori.transform.localScale;

        // Created hidden; SetLockOn activates it.
        clone.SetActive(false);

        return clone;
    }

    /// <summary>
    /// 락온 UI 레쥴드
    /// </summary>
    /// <returns>The lock on.</returns>
    private GameObject LoadLockOnTargetUI()
    {
        GameObject ori = null;
        GameObject clone = null;
        // Same as LoadLockOn but for the target frame, which shares the same lazily created
        // folder.
        ori = jRes.LoadData<GameObject>("UI/ShowUI/Show_Target");
        
        if ((clone = (GameObject)Instantiate(ori)) == null)        
            return null;
            
        if (_folderLockOnUi == null)
        {
            GameObject lockOnUi = new GameObject("LockOn");
            lockOnUi.layer = LayerMask.NameToLayer("UI");
            _folderLockOnUi = lockOnUi.transform;
            _folderLockOnUi.parent = this.transform;
            _folderLockOnUi.localPosition = new Vector3(-RotationManager.Instance.uirootWidth * 0.5f, -RotationManager.Instance.uirootHeight * 0.5f, 0.0f);
            _folderLockOnUi.localRotation = Quaternion.identity;
            _folderLockOnUi.localScale = Vector3.one;
        }


        clone.name = ori.name;
        clone.transform.parent = _folderLockOnUi;
        clone.transform.localScale = ori.transform.localScale;

        clone.SetActive(false);

        return clone;
    }

    /// <summary>
    /// 락온 UI
    /// </summary>
    /// <returns>The lock on.</returns>
    private GameObject GetLockOn()
    {
        if (_folderLockOnUi != null)
        {
            // Only the first child is checked; if its name doesn't match the expected marker name,
            // a new marker is loaded.
            Transform t_lockon = _folderLockOnUi.GetChild(0);
            string strname = "Show_LockOn";
            if (GameTestProperty.bDebugAILabel == true)
                strname += "_Debug";
            if (t_lockon.name.CompareTo(strname) == 0)
                return t_lockon.gameObject;
        }

        return LoadLockOn();
    }

    /// <summary>
    /// 락온 UI, 타겟사진 등
    /// </summary>
    /// <returns>The lock on.</returns>
    private GameObject GetLockOnTargetUI()
    {
        if (_folderLockOnUi != null)
        {
            // Found by name anywhere among the folder's direct children, so its position among
            // them doesn't matter.
            Transform t_lockon = _folderLockOnUi.transform.Find("Show_Target");
            if (t_lockon != null)            
                return t_lockon.gameObject;
        }

        return LoadLockOnTargetUI();
    }

    /// <summary>
    /// Returns an NGUI color tag: green for elite grades, blue for leaders, red for bosses, white
    /// for all others. Callers close it with "[-]".
    /// </summary>
    private string GetLockOnColorOfMonsterGrade(MonsterGrade grade)
    {
        var color = string.Empty;
        switch (grade)
        {
            case MonsterGrade.ELITE:
            case MonsterGrade.ELITE_NORMAL:
                color = "[00ff00ff]";
                break;

            case MonsterGrade.LEADER:
                color = "[0000ffff]";
                break;

            case MonsterGrade.BOSS_PC:
            case MonsterGrade.BOSS:
                color = "[ff0000ff]";
                break;

            default:
                color = "[ffffffff]";
                break;
        }

        return color;
    }

    private void SetLockOnInfo(ActorController actorController, Transform subLockOnTransform)
    {
        var lockOnUi = GetLockOn();

        // The label, buff grid and class icon are looked up once and cached for later calls.
        if (_lockOncLabel == null)
            _lockOncLabel = lockOnUi.transform.Find("LockOnIcon/MonName").GetComponent<UILabel>();

        if (_lockOnBuffGrid == null)
            _lockOnBuffGrid = lockOnUi.transform.Find("BuffIcon").GetComponent<UIGrid>();

        if(_classIcon == null)
            _classIcon = lockOnUi.transform.Find("ClassIcon").GetComponent<UISprite>();

        var name = string.Empty;

        // Players get a class symbol sprite, e.g. "symbol_" plus the lower-cased class name.
        // MakePixelPerfect runs only when the sprite actually changes.
        if (actorController.actor.actorType == ActorType.PLAYER)
        {
            var pc = actorController.actor as PlayerActor;
            _classIcon.gameObject.SetActive(true);
            var spriteName = string.Format("symbol_{0}", pc.GetCharacterClass().ToString().ToLower());
            if (_classIcon.spriteName != spriteName)
            {
                _classIcon.spriteName = spriteName;
                _classIcon.MakePixelPerfect();
            }

            // PvP opponents are labelled with their account name, other players with their class
            // name.
            if (actorController.actor.IsPvpPlayer() != false)
                name = pc.characterData.playerData.accountName;
            else
                name = StaticFunction.CharacterClassToString(pc.GetCharacterClass());
        }
        else
        {
            _classIcon.gameObject.SetActive(false);

            var grade = actorController.actor.GetMonsterGrade();
            var monsterName = actorController.actor.GetMonsterName();

            // When a parts-break monster is locked on a sub-transform, the name of the part whose
            // collider matches that transform replaces the monster name. The loops don't stop
            // early, so the last match wins.
            if (grade != MonsterGrade.NONE && actorController.actor.actorType == ActorType.MONSTER && subLockOnTransform != null)
            {
                var monsterActor = actorController.actor as MonsterActor;
                if (monsterActor.monsterStat.partsBreak == true)
                {
                    var bossActor = actorController.actor as BossMonsterActor;
                    for (var index = 0; index < bossActor.GetPartsCount(); ++index)
                    {
                        var partsInfo = bossActor.GetPartsInfoByIndex(index);

                        for (var partsColliderIndex = 0; partsColliderIndex < partsInfo.colliderList.Count; ++partsColliderIndex)
                        {
                            if (partsInfo.colliderList[partsColliderIndex].transform == subLockOnTransform)
                                monsterName = TableManager.instance.GetStringData(partsInfo.partsData.partsNameStringId);
                        }
                    }
                }
            }

            name = GetLockOnColorOfMonsterGrade(grade) + monsterName + "[-]";
        }

        _lockOncLabel.text = name;

        // Refreshes the status-effect icons for the new target after its name is set.
        RefreshLockOnStatusEffect(actorController);
    }
    /// <summary>
    ///  락온 설정
    /// </summary>
    public void SetLockOn(ActorController actorController, Transform subLockOnTransform)
    {
        var lockOnUi = GetLockOn();
        var targetUi = GetLockOnTargetUI();

        if (lockOnUi.activeSelf == false)
            lockOnUi.SetActive(true);

        if (targetUi.activeSelf == false)
            targetUi.SetActive(true);

        SetLockOnInfo(actorController, subLockOnTransform);

        // Position comes from the camera's lockOnObject, not from actorController.
        Vector3 p = CameraController.camera3d.lockOnObject.transform.position;
        p = CameraController.camera3d.GetComponent<Camera>().WorldToViewportPoint(p);

        // Positive z means the target is in front of the camera. Viewport coordinates run from 0
        // to 1, so with a 1280x720 screen (0.5, 0.25) becomes (640, 180). Targets behind the
        // camera are parked off-screen at x = -1000.
        if (p.z > 0)
        {
            p.x = p.x * _screenWidth;
            p.y = p.y * _screenHeight;

            lockOnUi.transform.localPosition = p;
            targetUi.transform.localPosition = p;
        }
        else
        {
            lockOnUi.transform.localPosition = new Vector3(-1000f, 0f, 0f);
            targetUi.transform.localPosition = new Vector3(-1000f, 0f, 0f);
        }

        // The evasion button shows the rolling icon both here and in SetLockOff.
        evasionSprite.spriteName = "icon_rolling";
        evasionSprite.MakePixelPerfect();
    }

    private void UpdateLockOn()
    {
        // Runs only while the 3D camera exists, is locked on and has a target.
        if (CameraController.camera3d == null)
            return;

        if (CameraController.camera3d.isLockOn == false)
            return;

        if (CameraController.camera3d.lockOnObject == null)
            return;

        Vector3 p = CameraController.camera3d.GetComponent<Camera>().WorldToViewportPoint(CameraController.camera3d.lockOnObject.transform.position);

        // Unlike SetLockOn, a target behind the camera leaves both widgets at their last position.
        if (p.z > 0)
        {
            p.x = p.x * _screenWidth;
            p.y = p.y * _screenHeight;

            GetLockOn().transform.localPosition = p;

            GetLockOnTargetUI().transform.localPosition = p;
        }
    }

    /// <summary>
    /// 락온 해제
    /// </summary>
    public void SetLockOff()
    {
        GameObject lockon = GetLockOn();
        GameObject lockonP = GetLockOnTargetUI();

        if (lockon.activeSelf == true)
            lockon.SetActive(false);

        if (lockonP.activeSelf == true)
            lockonP.SetActive(false);

        evasionSprite.spriteName = "icon_rolling";
        evasionSprite.MakePixelPerfect();
    }
    #endregion lockon ui

    #region hitme ui

    /// <summary>
    /// 히트미 UI 리소드
    /// </summary>
    /// <param name="actorType">Actor type.</param>
    /// <param name="count">Count.</param>
    public GameObject LoadHitMe(ActorType actorType, int count)
    {
        GameObject ori = jRes.LoadData<GameObject>("UI/ShowUI/Show_HitMe");
        GameObject clone = null;

        // Creates count hidden clones and returns the last one made. A count of 0 creates nothing
        // and returns null.
        for (int i = count - 1; i >= 0; --i)
        {
            if ((clone = (GameObject)Instantiate(ori)) == null)
                return null;

            clone.name = ori.name;
            clone.transform.parent = folderHitMeUi;
            clone.transform.localScale = ori.transform.localScale;

            clone.SetActive(false);
        }

        return clone;
    }

    /// <summary>
    /// 마지막 몬스터 or 캐릭터  히트미 UI 설정
    /// </summary>
    /// <param name="actorType">Actor type.</param>
    public GameObject GetHitMe(ActorType actorType)
    {
        // Scans from the last child for an inactive Show_HitMe to reuse; if none is free, one new
        // clone is created.
        for (int i = folderHitMeUi.childCount - 1; i >= 0; --i)
        {
            Transform child = folderHitMeUi.GetChild(i);
            if (child.gameObject.activeInHierarchy == false)
            {
                if (child.name.CompareTo("Show_HitMe") == 0)
                    return child.gameObject;
            }
        }

        return LoadHitMe(actorType, 1);
    }
    #endregion hitme ui
    
    #region emotion

    public GameObject GetEmotionObject(string path)
    {
        // Objects are cached by resource path. On a miss, the object returned by Resources.Load is
        // stored and returned as is (no Instantiate here), after being renamed to its path and
        // deactivated.
        if (_emotionList.ContainsKey(path))
            return _emotionList[path];
        else
        {
            UnityEngine.GameObject obj = Resources.Load(path) as GameObject;
            obj.name = path;
            obj.SetActive(false);
            _emotionList.Add(path, obj);
            return obj;
        }
    }
    #endregion emotion
}
