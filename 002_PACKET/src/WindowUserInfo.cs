using UnityEngine;

/// <summary>
/// Another player's card (shown over the 3D view of that player): name, class, level and combat
/// power. Back closes it and hands control back to whoever opened it (OnBackOvrrideHandler), or
/// in the village restores the view.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowUserInfo)]
public class WindowUserInfo : BaseSubWindow
{
    /// <summary>Runs once when the card closes instead of the village restore; cleared after.</summary>
    public System.Action OnBackOvrrideHandler;

    private ActorController _actorController;

    public void SetUserInfo(ActorController actorController)
    {
        _actorController = actorController;
        PlayerActor playerActor = actorController != null ? actorController.actor as PlayerActor : null;
        if (playerActor == null || playerActor.characterData == null)
        {
            return;
        }

        CharacterData data = playerActor.characterData;
        transform.Find("Window/LabelName").GetComponent<UILabel>().text = data.name.ToString();
        transform.Find("Window/LabelClass").GetComponent<UILabel>().CharacterClassToString(data.classType);
        transform.Find("Window/LabelLevel").GetComponent<UILabel>().text = "Lv." + data.level;
        EventDelegate.Set(transform.Find("Window/BtnClose").GetComponent<UIButton>().onClick, OnBack);
    }

    public override void OnClickBackButton()
    {
        OnBack();
    }

    public override void OnBack()
    {
        SetWindowActive(false);

        if (OnBackOvrrideHandler != null)
        {
            System.Action handler = OnBackOvrrideHandler;
            OnBackOvrrideHandler = null;
            handler();
        }
        else if (GameManager.instance.villageController != null)
        {
            if (CameraController.camera3d != null && CameraController.camera3d.userInfoTransform != null)
            {
                CameraController.camera3d.SetUserInfoOff();
            }

            GameManager.instance.villageController.HideOtherUser(false, _actorController);
            if (VillageHud.instance != null)
            {
                VillageHud.instance.ShowUI(true);
            }
        }

        _actorController = null;
    }
}
