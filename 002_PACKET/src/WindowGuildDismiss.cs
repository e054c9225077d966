/*
 * Confirmation window for disbanding the player's guild: the player must type the guild's exact
 * name before the destroy request is sent. Awake wires the OK and Cancel buttons by method name
 * and caches the background sprite, which is resized to the UI root when the window is enabled and
 * on every orientation change while it stays active. On the reply the guild manager updates its
 * state, the window is hidden, and a one-button popup switches to village mode once the player
 * confirms.
 */
using UnityEngine;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowGuildDismiss)]
public class WindowGuildDismiss : BaseSubWindow
{
	private UIInput _inputAccountName;

	private UISprite		m_BackGroundSprite;

	private void Awake()
	{
		_inputAccountName = transform.Find("InputBox/Input_GuildName").GetComponent<UIInput>();
		_inputAccountName.value = string.Empty;

		UIButton okBtn = transform.Find("InputBox/Btn_Ok").GetComponent<UIButton>();
		if (okBtn != null)
		{
			if (okBtn.onClick != null)
			{
			    // The EventDelegate binds by method name string, so renaming OnClickOk or
			    // OnCloseButton silently breaks the button.
			    okBtn.onClick.Add(new EventDelegate(this, "OnClickOk"));
			}
		}

		UIButton cancelBtn = transform.Find("InputBox/Btn_Cancel").GetComponent<UIButton>();
		if (cancelBtn != null)
		{
			if (cancelBtn.onClick != null)
			{
			    cancelBtn.onClick.Add(new EventDelegate(this, "OnCloseButton"));
			}
		}

		m_BackGroundSprite = transform.Find("BackGround").GetComponent<UISprite>();
	}

	public override void Close() { }

	void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps only active windows
		// listening and avoids double subscription when the window is reopened; the direct call
		// sizes the background at once.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

		OnOrientationChanged();
	}

	void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	public void OnCloseButton()
	{
		gameObject.SetActive(false);
	}

	public void OnClickOk()
	{
		// The match is an exact, case-sensitive comparison with no trimming, so stray spaces make
		// it fail and show the toast.
		if (GameManager.instance.guild.guildInfo.guildName == _inputAccountName.value)
		{
			HandlerGuildDismiss();
		}
		else
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_GuildCloseFail");
		}
	}

    private void HandlerGuildDismiss()
    {
        MetaNetworkManager.SendGuildDestroy(OnRecvDismissGuild, GameManager.instance.guild.guildInfo.guildGUID);
    }

	private void OnRecvDismissGuild(object req, ApiClient client)
	{
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktGuildDestroy packet = (PktGuildDestroy)req;
		// The guild manager handles the reply before the window is hidden, so guild state is
		// already updated when the popup appears.
		GameManager.instance.guild.OnRecvGuildDestroy(req, client);

		SetWindowActive(false);

		PopupManager.instance.ShowOnebuttonPopup(string.Empty,
			TableManager.instance.GetStringData("GameUI_Popup_Guild_Dismiss"),
			TableManager.instance.GetStringData("GameUI_Common_Yes"),
		delegate ()
		{
			// The mode change waits until the player presses the popup button.
			GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
		});
	}

	public void OnOrientationChanged()
	{
		m_BackGroundSprite.width = RotationManager.Instance.uirootWidth;
		m_BackGroundSprite.height = RotationManager.Instance.uirootHeight;

		if (RotationManager.Instance.isLandscape)
		{

		}
		else
		{
		}
	}
}
