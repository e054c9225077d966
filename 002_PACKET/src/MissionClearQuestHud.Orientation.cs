public partial class MissionClearQuestHud : BattleHud {
    /// <summary>
    /// Re-lays out the HUD for the orientation reported by RotationManager.Instance.isLandscape. It
    /// places every widget inside one branch, then runs steps shared by both orientations: the
    /// mission title, the attack icon, the fatal button state, the particle sizes, the move pad
    /// buttons, the anchors and the full-screen folders. The shared steps read
    /// controlMoveInitialCenterPos and attackTexture, and each branch sets both, so the branch has
    /// to run first.
    /// </summary>
    public void OnOrientationChanged() {
        // Runs before any placement below, much of which reads _screenWidth and _screenHeight.
        CalcScreenSize();
        // GameObject.Find returns null when no active object has this name, and then the Button2D
        // recalculation is skipped.
        UnityEngine.GameObject gameObject = UnityEngine.GameObject.Find("Screen2D");
        if ((UnityEngine.Object)gameObject != (UnityEngine.Object)null) {
            // Without includeInactive, GetComponentsInChildren returns only Button2D components on
            // active objects, so buttons under inactive parents keep their old screen size.
            Button2D[] componentsInChildren = ((UnityEngine.Component)gameObject.transform).GetComponentsInChildren<Button2D>();
            foreach (Button2D button2D in componentsInChildren) {
                button2D.CalcScreenSize();
            }
        }
        // Fetched once for the whole method and may be null. The portrait ghost test and the
        // attack icon refresh both check it before use.
        PlayerActor playerControllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        // This transform and transform3 to transform6 get scale 1 in landscape and 0.7 in
        // portrait. Only Defense_Hp is also moved.
        UnityEngine.Transform transform = screenMission.FindChild("Defense_Hp");
        UnityEngine.Transform transform2 = screenMission.FindChild("Label_Group");
        UnityEngine.Transform transform3 = screenMission.FindChild("Failed/Normal/TextFail");
        UnityEngine.Transform transform4 = screenMission.FindChild("Failed/Normal/TextBackGround");
        UnityEngine.Transform transform5 = screenMission.FindChild("Failed/Reward/TextFail");
        UnityEngine.Transform transform6 = screenMission.FindChild("Failed/Reward/TextBackGround");
        // Collider on the move pad. Each branch sets its center to controlMoveInitialCenterPos and
        // its size to 265 by 265.
        UnityEngine.BoxCollider component = ((UnityEngine.Component)controlMoveUi).GetComponent<UnityEngine.BoxCollider>();
        // Camera that is later assigned to every UIAnchor collected near the end of the method.
        UnityEngine.Camera component2 = ((UnityEngine.Component)uiCamera).GetComponent<UnityEngine.Camera>();
        // Only a Popup_MergedRecover still waiting in PopupManager's queue is told about the
        // rotation here.
        Popup_MergedRecover popupInQueue = PopupManager.instance.GetPopupInQueue<Popup_MergedRecover>((object)null);
        if ((UnityEngine.Object)popupInQueue != (UnityEngine.Object)null) {
            popupInQueue.OnOrientationChanged();
        }
        // Landscape coordinates passed to CalcPosScreenRatio span about ±640 by ±360. The portrait
        // branch uses the swapped ranges, ±360 by ±640.
        if (RotationManager.Instance.isLandscape) {
            // Landscape puts the move pad at the bottom-left corner value (-640, -360) and the
            // action pad at the bottom-right (640, -360).
            controlMoveUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-640f, -360f);
            controlActionUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(640f, -360f);
            attackTexture = ((UnityEngine.Component)controlActionUi.Find("Attack/ButtonA")).GetComponent<UITexture>();
            attackEffect = ((UnityEngine.Component)controlActionUi.Find("Attack/Effect")).gameObject;
            attackTween = attackEffect.GetComponent<UI_TweensReset>();
            // Defense HP sits at full scale, 314 units above the parent's origin.
            transform.localScale = UnityEngine.Vector3.one;
            transform.localPosition = new UnityEngine.Vector3(0f, 314f, 0f);
            transform3.localScale = UnityEngine.Vector3.one;
            transform4.localScale = UnityEngine.Vector3.one;
            transform5.localScale = UnityEngine.Vector3.one;
            transform6.localScale = UnityEngine.Vector3.one;
            // The left pivot makes x = -628 the label's left edge. Portrait switches to a right
            // pivot so the text grows leftward from x = 353.
            _missionTimeElapsedLabel.pivot = UIWidget.Pivot.Left;
            ((UnityEngine.Component)_missionTimeElapsedLabel).transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-628f, 130f);
            _missionTimeLimitLabel.pivot = UIWidget.Pivot.Left;
            ((UnityEngine.Component)_missionTimeLimitLabel).transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-628f, 130f);
            ((UnityEngine.Component)_missionRevivalLabel).transform.localPosition = new UnityEngine.Vector3(0f, 223f, 0f);
            ((UnityEngine.Behaviour)((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter")).GetComponent<UISprite>()).enabled = true;
            ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack")).gameObject.SetActive(false);
            controlMoveInitialCenterPos = new UnityEngine.Vector3(200f, 200f, 0f);
            component.center = controlMoveInitialCenterPos;
            component.size = new UnityEngine.Vector3(265f, 265f, 1f);
            ((UnityEngine.Component)((UnityEngine.Component)specialButton).transform).GetComponent<UnityEngine.SphereCollider>().radius = 82f;
            ((UnityEngine.Component)specialButton).transform.localPosition = new UnityEngine.Vector3(-93f, 216f, 0f);
            // Set only in landscape. The portrait branch leaves whatever value was there before.
            attackButtonInitialCenterPos = new UnityEngine.Vector3(-208f, 101f, 0f);
            ((UnityEngine.Component)attackButton).gameObject.SetActive(true);
            ((UnityEngine.Component)evasionButton).gameObject.SetActive(true);
            ((UnityEngine.Component)controlActionUi.Find("EvasionPortrait")).gameObject.SetActive(false);
            ((UnityEngine.Component)fatalSkillButtonPortrait).transform.localPosition = new UnityEngine.Vector3(-323f, 216f, 0f);
            ((UnityEngine.Component)fatalSkillButtonPortrait).transform.FindChild("EffectFatalGuide").localEulerAngles = new UnityEngine.Vector3(0f, 0f, 7f);
            // Character and comrade panels go toward the top-right, the command view at a fixed
            // local offset.
            screenCharacterUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(482f, 310f);
            screenComradeUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(575f, 126.4f);
            _commandViewObject.transform.localPosition = new UnityEngine.Vector3(-175f, -241f, 0f);
            screenOption.localPosition = RotationManager.Instance.CalcPosScreenRatio(-596f, 322f);
            // Find returns null when there is no child named Cheat. The bool cast of a
            // UnityEngine.Object is false for null or destroyed objects, so the move is skipped.
            UnityEngine.Transform transform7 = screenOption.Find("Cheat");
            if ((bool)(UnityEngine.Object)transform7) {
                transform7.localPosition = new UnityEngine.Vector3(0f, -180f);
            }
            screenRotationUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-520f, 322f);
            screenAutoUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(27f, -317f);
            // When the option screen is shown, the money box and zone sit 148 units further right:
            // x = -362 instead of -510, and -366 instead of -514.
            if (((UnityEngine.Component)screenOption).gameObject.activeSelf) {
                base.transform.Find("Screen_MoneyBox").localPosition = RotationManager.Instance.CalcPosScreenRatio(-362f, 332f);
                screenZone.localPosition = RotationManager.Instance.CalcPosScreenRatio(-366f, 292f);
            } else {
                base.transform.Find("Screen_MoneyBox").localPosition = RotationManager.Instance.CalcPosScreenRatio(-510f, 332f);
                screenZone.localPosition = RotationManager.Instance.CalcPosScreenRatio(-514f, 292f);
            }
            // The mission mode picks the icon row: Training starts at x = -446 on y = 322, every
            // other mode at x = -596 on y = 239. Each active icon advances x by 75 for the next
            // one.
            switch (QuestManager.instance.GetMissionMode()) {
            // Training places only the view and shot icons. screenRecodeUi is not moved in this
            // case.
            case QuestManager.EMissionMode.Training: {
                    int num3 = -446;
                    screenView.localPosition = RotationManager.Instance.CalcPosScreenRatio(num3, 322f);
                    if (((UnityEngine.Component)screenView).gameObject.activeSelf) {
                        num3 += 75;
                    }
                    screenShot.localPosition = RotationManager.Instance.CalcPosScreenRatio(num3, 322f);
                    if (((UnityEngine.Component)screenShot).gameObject.activeSelf) {
                        num3 += 75;
                    }
                    break;
                }
            // Example: view active and shot hidden gives view at -596, shot at -521 and record
            // also at -521, so record takes the slot a hidden shot would have used.
            default: {
                    int num = -596;
                    screenView.localPosition = RotationManager.Instance.CalcPosScreenRatio(num, 239f);
                    if (((UnityEngine.Component)screenView).gameObject.activeSelf) {
                        num += 75;
                    }
                    screenShot.localPosition = RotationManager.Instance.CalcPosScreenRatio(num, 239f);
                    if (((UnityEngine.Component)screenShot).gameObject.activeSelf) {
                        num += 75;
                    }
                    screenRecodeUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(num, 239f);
                    break;
                }
            }
            // In landscape the item slot and AI panels and their children are un-rotated, with
            // Euler angles set to zero, and laid along the bottom edge.
            screenWatchingRecover.localPosition = RotationManager.Instance.CalcPosScreenRatio(520f, -280f);
            screenItemSlotUi.localEulerAngles = UnityEngine.Vector3.zero;
            screenItemSlotUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(172f, -315f);
            screenItemSlotUi.FindChild("Item0").localEulerAngles = UnityEngine.Vector3.zero;
            screenItemSlotUi.FindChild("Item0").localPosition = new UnityEngine.Vector3(-45f, -2f, 0f);
            screenItemSlotUi.FindChild("Item1").localEulerAngles = UnityEngine.Vector3.zero;
            screenItemSlotUi.FindChild("Item1").localPosition = new UnityEngine.Vector3(45f, -2f, 0f);
            screenAiUi.localEulerAngles = UnityEngine.Vector3.zero;
            screenAiUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-120f, -315f);
            screenAiUi.FindChild("BackGround/Deco").localPosition = new UnityEngine.Vector3(0f, -2f);
            screenAiUi.FindChild("BtnAtk").localEulerAngles = UnityEngine.Vector3.zero;
            screenAiUi.FindChild("BtnAtk").localPosition = new UnityEngine.Vector3(-46f, 0f, 0f);
            screenAiUi.FindChild("BtnDef").localEulerAngles = UnityEngine.Vector3.zero;
            screenAiUi.FindChild("BtnDef").localPosition = new UnityEngine.Vector3(46f, 0f, 0f);
            screenHardModeBuff.localPosition = RotationManager.Instance.CalcPosScreenRatio(-600f, 97f);
            // screenRestartUi can be null, and then its key count box is left alone.
            if ((UnityEngine.Object)screenRestartUi != (UnityEngine.Object)null) {
                screenRestartUi.Find("Window/KeyCountBox").localPosition = RotationManager.Instance.CalcPosScreenRatio(545f, 320f);
            }
            // Each fatal skill effect is scaled 2x and placed at x = -(uirootWidth - 160). For
            // example, uirootWidth 1280 gives x = -1120.
            System.Collections.Generic.Dictionary<CharacterKeyType, UnityEngine.GameObject>.Enumerator enumerator = _fatalSkillEffectList.GetEnumerator();
            while (enumerator.MoveNext()) {
                System.Collections.Generic.KeyValuePair<CharacterKeyType, UnityEngine.GameObject> current = enumerator.Current;
                current.Value.transform.localScale = UnityEngine.Vector3.one * 2f;
                System.Collections.Generic.KeyValuePair<CharacterKeyType, UnityEngine.GameObject> current2 = enumerator.Current;
                current2.Value.transform.localPosition = new UnityEngine.Vector3((float)(-(RotationManager.Instance.uirootWidth - 160)), -70f, 1f);
            }
            // The flag is true only for MAIN or HARD quests whose questType is not CHAPTERNEST. A
            // null processQuestInfo leaves it false.
            bool flag = false;
            if (QuestManager.instance.processQuestInfo != null) {
                QuestInfo processQuestInfo = QuestManager.instance.processQuestInfo;
                if (processQuestInfo.category == QuestCategory.MAIN && processQuestInfo.questType != QuestType.CHAPTERNEST) {
                    flag = true;
                } else if (processQuestInfo.category == QuestCategory.HARD && processQuestInfo.questType != QuestType.CHAPTERNEST) {
                    flag = true;
                }
            }
            // With the flag set, the request and star reward boxes sit side by side at x = -315
            // and 315. Otherwise the request box is centred and the star box is not moved.
            if (flag && (UnityEngine.Object)screenRestartUi != (UnityEngine.Object)null) {
                _screenRestartUi.Find("Window/RequestRewardBox").localPosition = new UnityEngine.Vector3(-315f, -245f, 0f);
                _screenRestartUi.Find("Window/StarRewardBox").localPosition = new UnityEngine.Vector3(315f, -245f, 0f);
            } else if ((UnityEngine.Object)screenRestartUi != (UnityEngine.Object)null) {
                _screenRestartUi.Find("Window/RequestRewardBox").localPosition = new UnityEngine.Vector3(0f, -245f, 0f);
            }
        } else {
            // Portrait puts the action pad at the same position as the move pad, because the
            // attack controls used in portrait are children of the move pad.
            controlMoveUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-360f, -640f);
            controlActionUi.localPosition = controlMoveUi.localPosition;
            attackTexture = ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack/ButtonA")).GetComponent<UITexture>();
            attackEffect = ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack/Effect")).gameObject;
            attackTween = attackEffect.GetComponent<UI_TweensReset>();
            // Portrait shrinks the defense HP and fail texts to 0.7 and raises defense HP to y =
            // 525.
            transform.localScale = UnityEngine.Vector3.one * 0.7f;
            transform.localPosition = new UnityEngine.Vector3(0f, 525f, 0f);
            transform3.localScale = UnityEngine.Vector3.one * 0.7f;
            transform4.localScale = UnityEngine.Vector3.one * 0.7f;
            transform5.localScale = UnityEngine.Vector3.one * 0.7f;
            transform6.localScale = UnityEngine.Vector3.one * 0.7f;
            _missionTimeElapsedLabel.pivot = UIWidget.Pivot.Right;
            ((UnityEngine.Component)_missionTimeElapsedLabel).transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(353f, 515f);
            _missionTimeLimitLabel.pivot = UIWidget.Pivot.Right;
            ((UnityEngine.Component)_missionTimeLimitLabel).transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(353f, 515f);
            ((UnityEngine.Component)_missionRevivalLabel).transform.localPosition = new UnityEngine.Vector3(0f, 460f, 0f);
            // The same test SetGhostMode uses in portrait. A ghost actor gets the plain
            // TouchCenter sprite without the attack child, and any other actor gets the attack
            // child instead of the sprite.
            if (playerControllerActor != null && playerControllerActor.actorType == ActorType.GHOST) {
                ((UnityEngine.Behaviour)((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter")).GetComponent<UISprite>()).enabled = true;
                ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack")).gameObject.SetActive(false);
            } else {
                ((UnityEngine.Behaviour)((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter")).GetComponent<UISprite>()).enabled = false;
                ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack")).gameObject.SetActive(true);
            }
            // The center x is half the screen width. For example, _screenWidth 720 gives (360,
            // 250), which puts the special button at (488, 400), the fatal button at (246, 400)
            // and EvasionPortrait at (360, 21).
            controlMoveInitialCenterPos = new UnityEngine.Vector3(_screenWidth * 0.5f, 250f, 0f);
            component.center = controlMoveInitialCenterPos;
            component.size = new UnityEngine.Vector3(265f, 265f, 1f);
            ((UnityEngine.Component)((UnityEngine.Component)specialButton).transform).GetComponent<UnityEngine.SphereCollider>().radius = 82f;
            ((UnityEngine.Component)specialButton).transform.localPosition = new UnityEngine.Vector3(controlMoveInitialCenterPos.x + 128f, controlMoveInitialCenterPos.y + 150f, 0f);
            ((UnityEngine.Component)attackButton).gameObject.SetActive(false);
            ((UnityEngine.Component)evasionButton).gameObject.SetActive(false);
            // Portrait hides the separate attack and evasion buttons and shows this evasion
            // control instead.
            UnityEngine.Transform transform8 = controlActionUi.Find("EvasionPortrait");
            ((UnityEngine.Component)transform8).gameObject.SetActive(true);
            transform8.localPosition = new UnityEngine.Vector3(controlMoveInitialCenterPos.x, 21f, 0f);
            ((UnityEngine.Component)fatalSkillButtonPortrait).transform.localPosition = new UnityEngine.Vector3(controlMoveInitialCenterPos.x - 114f, controlMoveInitialCenterPos.y + 150f, 0f);
            ((UnityEngine.Component)fatalSkillButtonPortrait).transform.FindChild("EffectFatalGuide").localEulerAngles = UnityEngine.Vector3.zero;
            screenCharacterUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(215f, 595f);
            screenComradeUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(305f, 0f);
            _commandViewObject.transform.localPosition = new UnityEngine.Vector3(-100f, -160f, 0f);
            screenOption.localPosition = RotationManager.Instance.CalcPosScreenRatio(-322f, 602f);
            // Same null or destroyed check as in landscape, but the Cheat child moves to the right
            // of the option button rather than below it.
            UnityEngine.Transform transform9 = screenOption.Find("Cheat");
            if ((bool)(UnityEngine.Object)transform9) {
                transform9.localPosition = new UnityEngine.Vector3(250f, 0f);
            }
            screenRotationUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-235f, 602f);
            // The auto, money box and zone positions here do not depend on whether the option
            // screen is active.
            screenAutoUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-315f, -110f);
            base.transform.Find("Screen_MoneyBox").localPosition = RotationManager.Instance.CalcPosScreenRatio(-243f, 535f);
            screenZone.localPosition = RotationManager.Instance.CalcPosScreenRatio(-247f, 500f);
            // The portrait icon row uses one layout for every mission mode, spaced 85 apart on y =
            // 602. Example: both icons active gives -150, -65 and a record icon at 20.
            int num2 = -150;
            screenView.localPosition = RotationManager.Instance.CalcPosScreenRatio(num2, 602f);
            if (((UnityEngine.Component)screenView).gameObject.activeSelf) {
                num2 += 85;
            }
            screenShot.localPosition = RotationManager.Instance.CalcPosScreenRatio(num2, 602f);
            if (((UnityEngine.Component)screenShot).gameObject.activeSelf) {
                num2 += 85;
            }
            screenRecodeUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(num2, 602f);
            screenWatchingRecover.localPosition = RotationManager.Instance.CalcPosScreenRatio(280f, -560f);
            // The item container is rotated 90 and each item -90, so the items end up upright,
            // with a net angle of 0.
            screenItemSlotUi.localEulerAngles = new UnityEngine.Vector3(0f, 0f, 90f);
            screenItemSlotUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(316f, -257f);
            screenItemSlotUi.FindChild("Item0").localEulerAngles = new UnityEngine.Vector3(0f, 0f, -90f);
            screenItemSlotUi.FindChild("Item0").localPosition = new UnityEngine.Vector3(-45f, -2f, 0f);
            screenItemSlotUi.FindChild("Item1").localEulerAngles = new UnityEngine.Vector3(0f, 0f, -90f);
            screenItemSlotUi.FindChild("Item1").localPosition = new UnityEngine.Vector3(45f, -2f, 0f);
            // The AI container is rotated -90 and its buttons +90, again netting to upright
            // buttons.
            screenAiUi.localEulerAngles = new UnityEngine.Vector3(0f, 0f, -90f);
            screenAiUi.localPosition = RotationManager.Instance.CalcPosScreenRatio(-315f, -257f);
            screenAiUi.FindChild("BackGround/Deco").localPosition = new UnityEngine.Vector3(0f, -2f);
            screenAiUi.FindChild("BtnAtk").localEulerAngles = new UnityEngine.Vector3(0f, 0f, 90f);
            screenAiUi.FindChild("BtnAtk").localPosition = new UnityEngine.Vector3(-46f, 0f, 0f);
            screenAiUi.FindChild("BtnDef").localEulerAngles = new UnityEngine.Vector3(0f, 0f, 90f);
            screenAiUi.FindChild("BtnDef").localPosition = new UnityEngine.Vector3(46f, 0f, 0f);
            // The hard mode buff goes to the left side, near the top.
            screenHardModeBuff.localPosition = RotationManager.Instance.CalcPosScreenRatio(-326f, 400f);
            if ((UnityEngine.Object)screenRestartUi != (UnityEngine.Object)null) {
                screenRestartUi.Find("Window/KeyCountBox").localPosition = RotationManager.Instance.CalcPosScreenRatio(262f, 605f);
            }
            // Portrait effects are scaled 1.5x and placed at x = -(uirootWidth - 60), y = 300. For
            // example, uirootWidth 720 gives x = -660.
            System.Collections.Generic.Dictionary<CharacterKeyType, UnityEngine.GameObject>.Enumerator enumerator2 = _fatalSkillEffectList.GetEnumerator();
            while (enumerator2.MoveNext()) {
                System.Collections.Generic.KeyValuePair<CharacterKeyType, UnityEngine.GameObject> current3 = enumerator2.Current;
                current3.Value.transform.localScale = UnityEngine.Vector3.one * 1.5f;
                enumerator2.Current.Value.transform.localPosition = new UnityEngine.Vector3((float)(-(RotationManager.Instance.uirootWidth - 60)), 300f, 1f);
            }
            // Same MAIN or HARD, not CHAPTERNEST, test as the landscape branch.
            bool flag2 = false;
            if (QuestManager.instance.processQuestInfo != null) {
                QuestInfo processQuestInfo2 = QuestManager.instance.processQuestInfo;
                if (processQuestInfo2.category == QuestCategory.MAIN && processQuestInfo2.questType != QuestType.CHAPTERNEST) {
                    flag2 = true;
                } else if (processQuestInfo2.category == QuestCategory.HARD && processQuestInfo2.questType != QuestType.CHAPTERNEST) {
                    flag2 = true;
                }
            }
            // Portrait stacks the star box below the request box, at y = -245 and -430, instead of
            // side by side.
            if (flag2) {
                _screenRestartUi.Find("Window/RequestRewardBox").localPosition = new UnityEngine.Vector3(0f, -245f, 0f);
                _screenRestartUi.Find("Window/StarRewardBox").localPosition = new UnityEngine.Vector3(0f, -430f, 0f);
            } else {
                _screenRestartUi.Find("Window/RequestRewardBox").localPosition = new UnityEngine.Vector3(0f, -245f, 0f);
            }
        }
        // Shared steps for both orientations follow.
        UpdateMissionTitlePosition();
        if (playerControllerActor != null) {
            // The icon file name comes from the player's main class and is loaded into the texture
            // cached by the branch above.
            attackTexture.mainTexture = jRes.LoadData_UI<UnityEngine.Texture>("Textures/M4_Textures/Icon_Action/" + UIProperty.GetAttackTextureName(playerControllerActor.characterData.mainClassType));
            // The fatal button is shown only when the fatal state is usable. If a fatal block
            // status effect is also present, flag4 is false and the button is drawn at alpha 0.5
            // with its colliders disabled.
            bool flag3 = playerControllerActor.IsUsableFatalState();
            bool flag4 = true;
            if (flag3 && playerControllerActor.HasFatalBlockStatusEffect()) {
                flag4 = false;
            }
            ((UnityEngine.Component)fatalSkillButtonPortrait).gameObject.SetActive(flag3);
            StaticFunction.ChangeAlpha(((UnityEngine.Component)fatalSkillButtonPortrait).transform, !flag4 ? 0.5f : 1f, true, true, true);
            StaticFunction.EnableCollider(((UnityEngine.Component)fatalSkillButtonPortrait).transform, flag4);
        }
        // The effect is switched off on every orientation change before its particles are resized.
        if (specialChangeEffect.activeSelf) {
            specialChangeEffect.SetActive(false);
        }
        UnityEngine.ParticleSystem[] componentsInChildren2 = specialChangeEffect.GetComponentsInChildren<UnityEngine.ParticleSystem>();
        // Portrait factor 0.5625 is 9/16. A stored base size of 2 becomes 1.125. The size is
        // always recomputed from the dictionary's base value, so repeated rotations do not
        // compound.
        float num4 = (!RotationManager.Instance.isLandscape) ? 0.5625f : 1f;
        for (int j = 0; j < componentsInChildren2.Length; j++) {
            // Only particles whose GameObject name is a key in specialChangeEffectParticleSize are
            // resized. Others keep their start size.
            if (specialChangeEffectParticleSize.ContainsKey(((UnityEngine.Object)((UnityEngine.Component)componentsInChildren2[j]).gameObject).name)) {
                componentsInChildren2[j].startSize = specialChangeEffectParticleSize[((UnityEngine.Object)((UnityEngine.Component)componentsInChildren2[j]).gameObject).name] * num4;
            }
        }
        // With at least two entries, the first is reset to the move pad center and the second to
        // the origin, and a third, if present, is hidden. A list shorter than two is left
        // untouched.
        System.Collections.Generic.List<UnityEngine.Transform> buttonList = ((UnityEngine.Component)controlMoveUi).GetComponent<ButtonList>().m_ButtonList;
        if (buttonList.Count >= 2) {
            buttonList[0].localPosition = controlMoveInitialCenterPos;
            buttonList[1].localPosition = UnityEngine.Vector3.zero;
            if (buttonList.Count > 2) {
                ((UnityEngine.Component)buttonList[2]).gameObject.SetActive(false);
            }
        }
        // Boss HP bar and combo anchor both depend on the orientation set above.
        SetBossMonsterHPBarPostion();
        SetComboUiAnchor();
        // Every non-null entry must carry a UIAnchor. The combo screen is added only when
        // _screenComboUi exists, and other null entries are skipped in the loop.
        System.Collections.Generic.List<UnityEngine.Transform> list = new System.Collections.Generic.List<UnityEngine.Transform>();
        list.Add(screenRadarUi);
        list.Add(screenBossUi);
        list.Add(folderDamageUi);
        list.Add(folderDamageArmyUi);
        list.Add(folderImmuneUi);
        list.Add(folderDirectionArrowUi);
        list.Add(folderBubbleTextUi);
        list.Add(folderHitMeUi);
        list.Add(screenSliderUi);
        list.Add(screenFlashUi);
        list.Add(screenVillageMenuUi);
        if ((UnityEngine.Object)null != (UnityEngine.Object)_screenComboUi) {
            list.Add(screenComboUi);
        }
        for (int k = 0; k < list.Count; k++) {
            if ((UnityEngine.Object)null != (UnityEngine.Object)list[k]) {
                UIAnchor component3 = ((UnityEngine.Component)list[k]).GetComponent<UIAnchor>();
                // The camera is reassigned only when it differs, and the anchor is re-enabled
                // either way.
                if ((UnityEngine.Object)component2 != (UnityEngine.Object)component3.uiCamera) {
                    component3.uiCamera = component2;
                }
                component3.enabled = true;
            }
        }
        // Each folder is shifted by half the screen size. For example, 1280 by 720 gives (-640,
        // -360). The player name and parts indicator folders are shifted only when they exist.
        _folderLockOnUi.localPosition = new UnityEngine.Vector3(-_screenWidth * 0.5f, -_screenHeight * 0.5f, 0f);
        _monHp_TransformParent.localPosition = new UnityEngine.Vector3(-_screenWidth * 0.5f, -_screenHeight * 0.5f, 0f);
        if ((UnityEngine.Object)_screenPlayerName != (UnityEngine.Object)null) {
            _screenPlayerName.localPosition = new UnityEngine.Vector3(-_screenWidth * 0.5f, -_screenHeight * 0.5f, 0f);
        }
        if ((UnityEngine.Object)_monPartsIndicator_TransformParent != (UnityEngine.Object)null) {
            _monPartsIndicator_TransformParent.localPosition = new UnityEngine.Vector3(-_screenWidth * 0.5f, -_screenHeight * 0.5f, 0f);
        }
        // Only Training mode forwards the rotation to screenTraining.
        switch (QuestManager.instance.GetMissionMode()) {
        case QuestManager.EMissionMode.Training:
            screenTraining.OnOrientationChanged();
            break;
        }
    }

    /// <summary>
    /// Places the boss HP bar at half the screen width. Its y is _screenHeight - 20 in landscape
    /// and _screenHeight - 215 in portrait; for example, height 1280 gives 1065. A null bar is
    /// skipped.
    /// </summary>
    private void SetBossMonsterHPBarPostion() {
        if (RotationManager.Instance.isLandscape) {
            if ((UnityEngine.Object)null != (UnityEngine.Object)_bossMonsterHpBar) {
                ((UnityEngine.Component)_bossMonsterHpBar).transform.localScale = UnityEngine.Vector3.one;
                ((UnityEngine.Component)_bossMonsterHpBar).transform.localPosition = new UnityEngine.Vector3(_screenWidth * 0.5f, _screenHeight - 20);
            }
        }
        else if ((UnityEngine.Object)null != (UnityEngine.Object)_bossMonsterHpBar) {
            ((UnityEngine.Component)_bossMonsterHpBar).transform.localScale = UnityEngine.Vector3.one;
            ((UnityEngine.Component)_bossMonsterHpBar).transform.localPosition = new UnityEngine.Vector3(_screenWidth * 0.5f, _screenHeight - 215);
        }
    }

    /// <summary>
    /// Only stores the flag. No layout or visibility changes here.
    /// </summary>
    public void ShowBossMonsterHPBar(bool show) {
        showBossHPBar = show;
    }

    /// <summary>
    /// Sets the combo anchor's relative offset to x = -0.35 in both orientations, with y = 0.15 in
    /// landscape and 0.2 in portrait. Nothing happens when _screenComboUi is null.
    /// </summary>
    private void SetComboUiAnchor() {
        if ((UnityEngine.Object)null != (UnityEngine.Object)_screenComboUi) {
            if (RotationManager.Instance.isLandscape) {
                ((UnityEngine.Component)screenComboUi).GetComponent<UIAnchor>().relativeOffset = new UnityEngine.Vector2(-0.35f, 0.15f);
            }
            else {
                ((UnityEngine.Component)screenComboUi).GetComponent<UIAnchor>().relativeOffset = new UnityEngine.Vector2(-0.35f, 0.2f);
            }
        }
    }

    /// <summary>
    /// Calls SetActive only when the requested state differs from activeSelf, and returns true only
    /// when it changed something. _go must not be null.
    /// </summary>
    protected bool Active(UnityEngine.GameObject _go, bool _active) {
        bool result = false;
        if (_active != _go.activeSelf) {
            _go.SetActive(_active);
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Ghost mode hides the action pad, AI, item slot and auto panels, and clearing it shows them
    /// again.
    /// </summary>
    public void SetGhostMode(bool isGhost) {
        ((UnityEngine.Component)controlActionUi).gameObject.SetActive(!isGhost);
        ((UnityEngine.Component)screenAiUi).gameObject.SetActive(!isGhost);
        ((UnityEngine.Component)screenItemSlotUi).gameObject.SetActive(!isGhost);
        ((UnityEngine.Component)screenAutoUi).gameObject.SetActive(!isGhost);
        // In landscape the TouchCenter sprite is always shown and the attack child hidden,
        // whatever isGhost is. In portrait the choice follows the current actor's type, not the
        // parameter.
        if (RotationManager.Instance.isLandscape) {
            ((UnityEngine.Behaviour)((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter")).GetComponent<UISprite>()).enabled = true;
            ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack")).gameObject.SetActive(false);
        }
        else {
            // The actor may be null, which takes the non-ghost path.
            PlayerActor playerControllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            if (playerControllerActor != null && playerControllerActor.actorType == ActorType.GHOST) {
                ((UnityEngine.Behaviour)((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter")).GetComponent<UISprite>()).enabled = true;
                ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack")).gameObject.SetActive(false);
            }
            else {
                ((UnityEngine.Behaviour)((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter")).GetComponent<UISprite>()).enabled = false;
                ((UnityEngine.Component)controlMoveUi.Find("BackDirect/TouchCenter/Attack")).gameObject.SetActive(true);
            }
        }
        // Stored last so CheckGhostMode can re-apply it later.
        _ghostMode = isGhost;
    }

    /// <summary>
    /// Re-applies ghost mode and shows the watching recover screen only when ghost mode is set.
    /// Otherwise it does nothing.
    /// </summary>
    public void CheckGhostMode() {
        if (_ghostMode) {
            SetGhostMode(_ghostMode);
            ((UnityEngine.Component)screenWatchingRecover).gameObject.SetActive(value: true);
        }
    }

    /// <summary>
    /// The record icon hands off to SocialApiManager's video capture overlay.
    /// </summary>
    private void OnClickScreenRecode() {
        SocialApiManager.Instance.ShowVideoCaptureOverlay();
    }

    /// <summary>
    /// When the capture window can be shown, the screenshot window is initialised, opened and
    /// triggered. Otherwise a WindowSaveScreenShot is added to this object.
    /// </summary>
    private void OnClickScreenShot() {
        if (CanShowCapureWindow()) {
            WindowScreenShot window = WindowManager.instance.GetWindow<WindowScreenShot>();
            window.InitWindowScreenShot();
            window.SetWindowActive(true);
            window.OnClickCapture();
        }
        else {
            // If a WindowSaveScreenShot is already attached, nothing is started, so only one save
            // capture runs per object.
            if ((UnityEngine.Object)((UnityEngine.Component)this).gameObject.GetComponent<WindowSaveScreenShot>() != (UnityEngine.Object)null) {
                return;
            }
            WindowSaveScreenShot windowSaveScreenShot = ((UnityEngine.Component)this).gameObject.AddComponent<WindowSaveScreenShot>();
            windowSaveScreenShot.StartCaptureAndSave();
        }
    }

    /// <summary>
    /// Response handler for a PktPlayerAP request. It clears that request's loading indicator
    /// first, then copies every adventure point field from the response into playerData.
    /// </summary>
    private void OnRecvPlayerAP(object req, ApiClient client) {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktPlayerAP pktPlayerAP = req as PktPlayerAP;
        GameManager.instance.playerData.UpdateAdventurePoint(pktPlayerAP.response.AdventurePoint);
        GameManager.instance.playerData.adventurePointMax = pktPlayerAP.response.AdventurePointMax;
        GameManager.instance.playerData.adventurePointNext = pktPlayerAP.response.AdventurePointNext;
        GameManager.instance.playerData.adventurePointCooltime = pktPlayerAP.response.AdventurePointCooltime;
        GameManager.instance.playerData.adventurePointRegen = pktPlayerAP.response.AdventurePointRegen;
        // The restart screen's labels are refreshed only when that screen exists and is active.
        if (!((UnityEngine.Object)screenRestartUi == (UnityEngine.Object)null) && ((UnityEngine.Component)screenRestartUi).gameObject.activeSelf) {
            UILabel component = ((UnityEngine.Component)_screenRestartUi.Find("Window/KeyCountBox/Count")).GetComponent<UILabel>();
            component.text = GameManager.instance.playerData.GetAdventurePoint();
            UnityEngine.GameObject gameObject = ((UnityEngine.Component)screenRestartUi.Find("Window/KeyCountBox")).gameObject;
            if (gameObject.activeSelf) {
                UILabel component2 = ((UnityEngine.Component)gameObject.transform.Find("TimerBox/Label_Time")).GetComponent<UILabel>();
                // At the maximum adventure point the timer label is emptied. Otherwise it shows
                // the time text from playerData.
                if (GameManager.instance.playerData.IsMaxAdventurePoint()) {
                    component2.text = string.Empty;
                }
                else {
                    component2.text = GameManager.instance.playerData.GetAdventurePointTime();
                }
            }
        }
    }
}
