/*
 * Fills an end-of-service notice with the player's nickname and account code, both read from
 * stored preferences. It wires four buttons: two open external web pages, one copies the stored
 * account code to the clipboard, and the OK button quits the application. Init and Close do
 * nothing, so the text and buttons are set only when Show is called, and Show also activates the
 * popup.
 */
using UnityEngine;

[PopupPrefabAttribute(PopupPrefabPath.M4_UI__PopupUI__PopEndMsg)]
public class PopupCloseValtevik : BasePopup
{
	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	public void Show()
	{
        UILabel nickName = base.transform.Find("Window/MsgBox03/PlayerNameBox/PlayerName").GetComponent<UILabel>();
        UILabel accountCode = base.transform.Find("Window/MsgBox03/AccountIdBox/AccountId").GetComponent<UILabel>();

        nickName.text = GamePlayProperty.SecureLoadPlayerPrefString("NickName");
        accountCode.text = GamePlayProperty.SecureLoadPlayerPrefString("PlayerCode");

        UIButton accountInfoButton = base.transform.Find("Window/MsgBox01/Link").GetComponent<UIButton>();
        UIButton refundButton = base.transform.Find("Window/MsgBox02/Link").GetComponent<UIButton>();
        UIButton codeCopyButton = base.transform.Find("Window/MsgBox03/AccountIdBox/ButtonCopy").GetComponent<UIButton>();
        UIButton okButton = base.transform.Find("Window/ButtonOk").GetComponent<UIButton>();

        // EventDelegate.Set replaces any existing handlers, so calling Show again doesn't stack
        // duplicate callbacks.
        EventDelegate.Set(accountInfoButton.onClick, OnClickCloseInfo);
        EventDelegate.Set(refundButton.onClick, OnClickRefund);
        EventDelegate.Set(codeCopyButton.onClick, OnClickCopyUserID);
        EventDelegate.Set(okButton.onClick, OnClickClose);

        base.gameObject.SetActive(true);
	}

    void OnClickCloseInfo()
    {
        Application.OpenURL("https://www.game-site.example/players/");
    }

    void OnClickRefund()
    {
        Application.OpenURL("https://refund.publisher.example/game/");
    }

    void OnClickCopyUserID()
    {
        // Reads the code from preferences again rather than from the label.
        PlatformManager.Instance.CopyToClipboard(GamePlayProperty.SecureLoadPlayerPrefString("PlayerCode"));
    }

    void OnClickClose()
    {
        Application.Quit();
    }
}
