/*
 * Shows an OK and close prompt whose buttons are assigned in the inspector and wired once in
 * Awake. OK opens an external web page and then reports OK to PopupManager, while close reports
 * cancel.
 */
using UnityEngine;

[PopupPrefabAttribute(PopupPrefabPath.M4_UI__PopupUI__PopupEndOk)]
public class PopupEndOk : BasePopup
{
    public UIButton okButton;
    public UIButton closeButton;

    /// <summary>
    /// While this popup is enabled, the village HUD is told it is open, keyed by its prefab path,
    /// and OnDisable clears that state. Both steps are skipped when no village HUD exists.
    /// </summary>
    void OnEnable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(PopupPrefabPath.M4_UI__PopupUI__PopupEndOk, true);
    }

    void OnDisable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(PopupPrefabPath.M4_UI__PopupUI__PopupEndOk, false);
    }

    void Awake()
    {
        EventDelegate.Set(okButton.onClick, OnClickOkButton);
        EventDelegate.Set(closeButton.onClick, OnClickCloseButton);
    }

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
	}

    void OnClickOkButton()
    {
        PlatformManager.Instance.OpenURL("https://www.game-site.example/players/");
        PopupManager.instance.OnClickOkButton();
    }

    void OnClickCloseButton()
    {
        PopupManager.instance.OnClickCancelButton();
    }
}
