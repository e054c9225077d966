/*
 * Holds two UI behaviours. ToastMessagePopup takes a string from Init and shows it. TwoButtonPopup
 * is the yes/no popup: Show sets the three labels and binds the buttons to PopupManager's OK and
 * cancel. While it is enabled, it tells the village HUD's main menu button group that it is open.
 */
using UnityEngine;

/// <summary>
/// Shows a string and turns on the Window collider. DisableCollider turns the collider off again.
/// </summary>
public class ToastMessagePopup : MonoBehaviour
{
	public UILabel message;

	private BoxCollider _boxCollider;

	private BoxCollider boxCollider
	{
		get
		{
			if (_boxCollider == null)
			{
				_boxCollider = transform.Find("Window").GetComponent<BoxCollider>();
			}
			return _boxCollider;
		}
	}

	public void Init(object init)
	{
		// Init needs a string. Any other type throws InvalidCastException here.
		string text = (string)init;
		message.text = text;
		boxCollider.enabled = true;
	}

	public void DisableCollider()
	{
		boxCollider.enabled = false;
	}
}
[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopupYesNo)]
public class TwoButtonPopup : BasePopup
{
	public UILabel messageLabel;

	public UILabel button1Label;

	public UIButton button1;

	public UILabel button2Label;

	public UIButton button2;

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	private void OnEnable()
	{
		// Both checks are needed because the village HUD or its UI can be absent, and then the
		// state change is skipped.
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(PopupPrefabPath.M4_UI__PopupUI__PopupYesNo, true);
		}
	}

	/// <summary>
	/// Reports false on disable, pairing with OnEnable.
	/// </summary>
	private new void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(PopupPrefabPath.M4_UI__PopupUI__PopupYesNo, false);
		}
	}

	public void Show(string message, string button1Text, string button2Text)
	{
		// A font is initialized only for a label that has no TrueType font yet.
		if (messageLabel.trueTypeFont == null)
		{
			messageLabel.InitializeFont(false);
		}
		if (button1Label.trueTypeFont == null)
		{
			button1Label.InitializeFont(false);
		}
		if (button2Label.trueTypeFont == null)
		{
			button2Label.InitializeFont(false);
		}
		messageLabel.text = message;
		button1Label.text = button1Text;
		button2Label.text = button2Text;
		// Set replaces existing handlers, so calling Show again does not stack callbacks.
		EventDelegate.Set(button1.onClick, OnClickOkButton);
		EventDelegate.Set(button2.onClick, OnClickCloseButton);
		base.gameObject.SetActive(true);
	}

	private void OnClickOkButton()
	{
		PopupManager.instance.OnClickOkButton();
	}

	private void OnClickCloseButton()
	{
		PopupManager.instance.OnClickCancelButton();
	}
}
