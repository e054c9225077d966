/*
 * Loads the Guild_Room_01 scene for the salon, spawns the player's characters and swaps the guild
 * room HUD for the salon HUD. Loading follows the same queue, poll and load path as the nest room,
 * but without a download-error check. _started is set only at the very end, and OnBackButton
 * ignores presses until then. OnDestroy unsubscribes from orientation changes and clears the
 * team's actor objects unless the game is shutting down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SalonModeController : BaseModeController
{
    private GuildRoomHud guildRoomHud;
    private SalonHud salonHud;

    protected override void Awake()
    {
        base.Awake();
    }

    IEnumerator Start()
    {
        yield return GameUtility.PrepareLoadingScene(false);

        if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(SceneName.Guild_Room_01.ToString()))
            UILoadingBase.Instance.AddAssetNameToLoad(SceneName.Guild_Room_01.ToString(), false);
        UILoadingBase.Instance.StartToLoad();
        while (!UILoadingBase.Instance.IsDone())
        {
            yield return new WaitForSeconds(1.0f);
        }

        // Loads the scene only when it is not already the active one, from a bundle if one holds
        // it, otherwise by name.
        if (SceneManager.GetActiveScene().name != SceneName.Guild_Room_01.ToString())
        {
            if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle(SceneName.Guild_Room_01.ToString()))
                yield return ABDownloader.Instance.LoadLevelAsync(SceneName.Guild_Room_01.ToString());
            else
                yield return SceneManager.LoadSceneAsync(SceneName.Guild_Room_01.ToString());
        }

        UILoadingBase.Instance.DisableAudioListener();

        // The UIRoot is registered here because this controller's OnOrientationChanged does
        // nothing.
        RotationManager.Instance.SetUIRootProperties(GameObject.Find("Screen2D").GetComponent<UIRoot>());

        LetterBox.instance.Refresh();
        RotationManager.Instance.OnOrientationChanged += this.OnOrientationChanged;
        OnOrientationChanged();

        Transform spawnTransform = GameObject.Find("Scene_Asset/NPC_Ilyn_guild").transform;
        // Characters are created with argument 1 at the transform of Scene_Asset/NPC_Ilyn_guild.
        GameManager.instance.playerData.CreateCharacters(1, spawnTransform);

        this.guildRoomHud = GameObject.Find("Screen2D/GuildRoomHud").GetComponent<GuildRoomHud>();
        guildRoomHud.gameObject.SetActive(false);
        // SalonHud is looked up as a sibling under GuildRoomHud's parent, so it depends on both
        // sitting under the same node.
        this.salonHud = guildRoomHud.transform.parent.Find("SalonHud").GetComponent<SalonHud>();
        salonHud.gameObject.SetActive(true);

        yield return null;

        UILoadingBase.Instance.RemoveLoadingScene();

        // The chat window is re-shown only if the window manager already holds one.
        WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
        if (windowChat != null)
            windowChat.SetActiveChattingWindow(true);

        // Set last, after the loading screen is removed and chat is restored.
        _started = true;
    }

    public bool isLoadedSalon()
    {
        return _started;
    }

    protected override void OnDestroy()
    {
        if (GameManager.isShuttingDown)
            return;

        base.OnDestroy();

        RotationManager.Instance.OnOrientationChanged -= this.OnOrientationChanged;
        // Clears every actor object held by _teamManager when the salon closes.
        this._teamManager.RemoveAllActorObjects();
    }


    public void OnOrientationChanged()
    {
    }

    public override void OnBackButton()
    {
        // Back presses are ignored until Start has finished.
        if (!isLoadedSalon())
            return;

        if (null != SalonHud.instance)
        {
            SalonHud.instance.OnClickBack();
        }
    }
}
