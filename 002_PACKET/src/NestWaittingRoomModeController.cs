/*
 * Runs the loading sequence for the nest waiting room and then keeps its layout in step with
 * screen orientation. The Start coroutine prepares the loading screen, queues the room scene from
 * an asset bundle when one holds it, and polls until loading is done. On a download error it shows
 * an error and stops there. Otherwise it loads the scene if needed, subscribes to orientation
 * changes, marks itself started, tells SimulationManager, drops the loading screen, wakes the HUD
 * and starts a quest download. OnOrientationChanged moves the HUD widgets and 3D camera for
 * landscape or portrait, and OnDestroy unsubscribes unless the game is shutting down.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class NestWaittingRoomModeController : BaseModeController
{
    protected override void Awake()
    {
        base.Awake();
    }

    IEnumerator Start()
    {
        // The loading scene has to be ready before any asset name is queued on UILoadingBase.
        yield return GameUtility.PrepareLoadingScene(false);

        // The scene is queued only when bundle maps are on and a bundle holds the level; otherwise
        // nothing is queued here, and the scene is later loaded by name through SceneManager.
        if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(SceneName.Nest_Waitting_Room.ToString()))
            UILoadingBase.Instance.AddAssetNameToLoad(SceneName.Nest_Waitting_Room.ToString(), false);

        Overlay.instance.ActivateLoadingIndicator(false);
        UILoadingBase.Instance.StartToLoad();
        // Polls once a second, so a finished load can be noticed up to a second late.
        while (!UILoadingBase.Instance.IsDone())
        {
            yield return new WaitForSeconds(1.0f);
        }
        // An aborted download goes to OnErrorDownload_Mission and any other error to
        // ShowDownloadError_Mission. Breaking out here leaves _started false and the orientation
        // handler never subscribed.
        if (GameManager.IsUsingBundle() && ABDownloader.Instance.HaveDownloadingError())
        {
            if (!ABDownloader.Instance.DownloadAborted())
            {
                UILoadingBase.Instance.ShowDownloadError_Mission();
            }
            else
            {
                UILoadingBase.Instance.OnErrorDownload_Mission();
            }
            yield break;
        }

        // Skips loading when the room scene is already the active scene.
        if (SceneManager.GetActiveScene().name != SceneName.Nest_Waitting_Room.ToString())
        {
            if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(SceneName.Nest_Waitting_Room.ToString()))
                yield return ABDownloader.Instance.LoadLevelAsync(SceneName.Nest_Waitting_Room.ToString());
            else
                yield return SceneManager.LoadSceneAsync(SceneName.Nest_Waitting_Room.ToString());
        }

        UILoadingBase.Instance.DisableAudioListener();

        LetterBox.instance.Refresh();
        // Subscribes first and then calls the handler once, so the current orientation is laid out
        // right away instead of waiting for the next change.
        RotationManager.Instance.OnOrientationChanged += this.OnOrientationChanged;
        OnOrientationChanged();

        // Set before the loading screen is removed, so IsLoadedNestWaitRoom reports true one frame
        // before the loading screen goes away.
        _started = true;

        SimulationManager.instance.NestWaitRoomLoadCompleted();

        // Waits one frame between notifying SimulationManager and removing the loading scene.
        yield return null;

        UILoadingBase.Instance.RemoveLoadingScene();

        if (null != NestWaittingRoomHud.instance)
        {
            NestWaittingRoomHud.instance.SetActiveNestWaitRoomUIObject(true);
            NestWaittingRoomHud.instance.CheckHost();
        }

        if (GameManager.IsUsingBundle())
        {
            // Reuses a ChapterDownloader already on this object and adds one only when none
            // exists.
            ChapterDownloader chDn = GetComponent<ChapterDownloader>();
            if (chDn == null)
            {
                chDn = gameObject.AddComponent<ChapterDownloader>();
            }
            // The completion listener is empty, so nothing reacts when the quest download
            // finishes.
            System.Action listener = () =>
                    {
                    };
            chDn.InitSingleQuestDownloader(SimulationManager.instance.questID, listener);
        }
    }

    public bool IsLoadedNestWaitRoom()
    {
        return _started;
    }

    protected override void OnDestroy()
    {
        // During shutdown both the base cleanup and the unsubscribe are skipped.
        if (GameManager.isShuttingDown)
            return;

        base.OnDestroy();

        RotationManager.Instance.OnOrientationChanged -= this.OnOrientationChanged;
    }

    public void OnOrientationChanged()
    {
        // Without a Screen2D object the whole layout is skipped, including the camera and the
        // HUD's own handler.
        GameObject gob = GameObject.Find("Screen2D");
        if (gob == null)
        {
            return;
        }

        RotationManager.Instance.SetUIRootProperties(GameObject.Find("Screen2D").GetComponent<UIRoot>());

        int screenWidth = RotationManager.Instance.uirootWidth;
        int screenHeight = RotationManager.Instance.uirootHeight;
        // Half the UI root size gives the screen edges relative to the centre. For example, with
        // uirootWidth 720 in portrait, width is 360 and btnItemSelect sits at x = -360 + 70 =
        // -290, near the left edge.
        float width = screenWidth * 0.5f;
        float height = screenHeight * 0.5f;

        GameObject NestWaitRoomHudGo = GameObject.Find("Screen2D/NestWaittingRoomHud");
        Transform titlePos = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/TitleBox");
        Transform roomPos = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/RoomBox");
        Transform bottomPos = NestWaitRoomHudGo.transform.Find("BottomButton");
        Transform btnCharacterSelect = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BtnCharacterSelect");
        Transform btnEquipmentChange = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BtnEquipChange");
        Transform btnItemSelect = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BtnItemSelect");
        Transform btnStart = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BtnStart");
        Transform btnStart_off = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BtnStart_off");
        Transform btnInvite = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BtnInvite");
        Transform changeRoomInfo = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/ChangeRoomInfo");
        Transform battlePotion = NestWaitRoomHudGo.transform.Find("NestWaitRoomUI/BattlePotion");

        if (RotationManager.Instance.isLandscape)
        {
            // Landscape positions go through CalcPosScreenRatio instead of fixed offsets.
            titlePos.localPosition = RotationManager.Instance.CalcPosScreenRatio(20f, 335f);
            roomPos.localPosition = RotationManager.Instance.CalcPosScreenRatio(521f, 337f);
            bottomPos.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587f, 330f);
            btnCharacterSelect.localPosition = RotationManager.Instance.CalcPosScreenRatio(-280f, -300f);
            btnEquipmentChange.localPosition = RotationManager.Instance.CalcPosScreenRatio(-430f, -300f);
            btnItemSelect.localPosition = RotationManager.Instance.CalcPosScreenRatio(-580f, -300f);
            btnStart.localPosition = RotationManager.Instance.CalcPosScreenRatio(546f, -270f);
            // The on and off start buttons share one position.
            btnStart_off.localPosition = RotationManager.Instance.CalcPosScreenRatio(546f, -270f);
            btnInvite.localPosition = RotationManager.Instance.CalcPosScreenRatio(546f, -100f);
            changeRoomInfo.localPosition = RotationManager.Instance.CalcPosScreenRatio(520f, 270f);
            battlePotion.localPosition = RotationManager.Instance.CalcPosScreenRatio(-590f, -150f);

            GameObject CameraGo = GameObject.Find("Screen3D/Camera3D");
            if (null != CameraGo)
            {
                GameObject CameraPosGo = GameObject.Find("Screen3D/WaittingRoomView/CameraPos");
                // FOV grows with UI root height: at 720 it is 48, and at 800 it is 48 + 80 * 0.05
                // = 52.
                CameraGo.GetComponent<Camera>().fieldOfView = 48 + (RotationManager.Instance.uirootHeight - 720) * 0.05f;
                CameraGo.transform.position = CameraPosGo.transform.position;
                CameraGo.transform.rotation = CameraPosGo.transform.rotation;
            }
        }
        else
        {
            titlePos.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 600f);
            roomPos.localPosition = RotationManager.Instance.CalcPosScreenRatio(250f, 615f);
            bottomPos.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306f, 608f);
            // The three selection buttons are pinned to the bottom-left corner from the half
            // extents rather than scaled by ratio.
            btnCharacterSelect.localPosition = new Vector3(-width + 370, -height + 70);
            btnEquipmentChange.localPosition = new Vector3(-width + 220, -height + 70);
            btnItemSelect.localPosition = new Vector3(-width + 70, -height + 70);
            btnStart.localPosition = RotationManager.Instance.CalcPosScreenRatio(260f, -540f);
            btnStart_off.localPosition = RotationManager.Instance.CalcPosScreenRatio(260f, -540f);
            btnInvite.localPosition = RotationManager.Instance.CalcPosScreenRatio(260f, -370f);
            changeRoomInfo.localPosition = RotationManager.Instance.CalcPosScreenRatio(250f, 435f);
            battlePotion.localPosition = RotationManager.Instance.CalcPosScreenRatio(-317f, -410f);

            GameObject CameraGo = GameObject.Find("Screen3D/Camera3D");
            if (null != CameraGo)
            {
                // Portrait uses the CameraPos_POT marker and a fixed FOV of 60 instead of the
                // height-based value.
                GameObject CameraPosGo = GameObject.Find("Screen3D/WaittingRoomView/CameraPos_POT");
                CameraGo.GetComponent<Camera>().fieldOfView = 60;
                CameraGo.transform.position = CameraPosGo.transform.position;
                CameraGo.transform.rotation = CameraPosGo.transform.rotation;
            }
        }

        // The HUD adjusts its own contents after the controller has placed its containers.
        if (null != NestWaittingRoomHud.instance)
        {
            NestWaittingRoomHud.instance.OnOrientationChanged();
        }

    }

    public override void OnBackButton()
    {
        // Back is forwarded to the HUD; if no HUD exists, the press does nothing.
        if (null != NestWaittingRoomHud.instance)
        {
            NestWaittingRoomHud.instance.OnClickBack();

        }
    }
}
