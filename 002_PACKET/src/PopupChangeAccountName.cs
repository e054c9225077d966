/*
 * Shows a popup that lets the player change their account name and applies the new name once the
 * server accepts it. Awake finds the input field and connects the OK and Cancel buttons.
 * OnChangeName checks the typed name and asks the player to confirm. Only after that confirmation
 * is the update request sent, and OnRecvUpdateNickname then handles the response. It adds any
 * returned items and pushes the new name to player data, the village HUD, chat, saved prefs and
 * the inventory window.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupChangeAccountName : MonoBehaviour {

	private UIInput _inputAccountName;

	private void Awake() {
		if(null == _inputAccountName)
		{
			// The path is relative to this popup's transform, and the lookup is skipped once the
			// field is cached.
			_inputAccountName = transform.Find("InputBox/Input_AccountName").GetComponent<UIInput>();
		}

		// Each Awake starts the popup with an empty name box.
		_inputAccountName.value = string.Empty;

		var okButton = transform.Find("InputBox/Btn_Ok").GetComponent<UIButton>();
		// The handler is added only when the button has none, so a handler set elsewhere is not
		// doubled. EventDelegate binds by method name, so renaming OnChangeName silently unbinds
		// the button.
		if(okButton != null && okButton.onClick.Count == 0)
		{
			okButton.onClick.Add(new EventDelegate(this, "OnChangeName"));
		}

		var cancelButton = transform.Find("InputBox/Btn_Cancel").GetComponent<UIButton>();
		if(cancelButton != null && cancelButton.onClick.Count == 0)
		{
			cancelButton.onClick.Add(new EventDelegate(this, "OnCancelChangeName"));
		}
	}

	public void ShowPopup(bool value) {
		this.gameObject.SetActive(value);
	}

	private void OnCancelChangeName() {
		this.ShowPopup(false);
	}

	private void OnChangeName()
	{
		if(string.IsNullOrEmpty(_inputAccountName.value))
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Error_MustInputAccountName");
			return;
		}

		// For example, "   " passed the empty check but trims to length 0, and "a b" contains a
		// space; both are rejected with the same message.
		if(_inputAccountName.value.Trim().Length == 0 || _inputAccountName.value.Contains(" "))
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Error_CannotUseNgWord");
			return;
		}

		// CompareTo returns 0 when the input equals the current name, so resubmitting the same
		// name stops here.
		if(0 == GameManager.instance.playerData.accountName.CompareTo(_inputAccountName.value))
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Error_DuplicatedAccountName");
			return;
		}

		string changeNameMessage = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_ChangeAccountName"), _inputAccountName.value);
		PopupManager.instance.ShowTwobuttonPopup(
			changeNameMessage,
			TableManager.instance.GetStringData("GameUI_Common_Ok"),
			delegate() {
				// The input value is read when the player presses Yes, and the same callback
				// handles both success and failure.
				MetaNetworkManager.SendUpdateNickname(OnRecvUpdateNickname, OnRecvUpdateNickname, _inputAccountName.value, true);
			},
			TableManager.instance.GetStringData("GameUI_Common_No"));
	}

	public void OnRecvUpdateNickname(System.Object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		// The loading indicator is cleared first, so it also goes away on the error return below.
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		UpdateNickname pkt = (UpdateNickname)req;
		if(pkt != null)
		{
			// On an error the method returns early, so the popup stays open and nothing local
			// changes.
			if(pkt.response == null || !string.IsNullOrEmpty(pkt.responseErrorText)) {
				return;
			}
		}

		List<JsonItem> itemList = pkt.response.ItemData;
		for(int i = 0 ; i < itemList.Count ; ++i)
		{
			GameManager.instance.playerData.AddEtcItemData(new ItemData(itemList[i]));
		}

		// The new name comes from the input field, not from the response, so the field must still
		// hold the sent name at this point.
		GameManager.instance.playerData.accountName = _inputAccountName.value;
		VillageHud.instance.GetVillageHudUI().UpdateAccountName();

		ChatManager.instance.SetMyName(GameManager.instance.playerData.accountName);

		GamePlayProperty.SecureSavePlayerPrefString("NickName", GameManager.instance.playerData.accountName);

		WindowEtcInventory windowEtcInventory = WindowManager.instance.PeekWindow<WindowEtcInventory>();
		windowEtcInventory.UpdateInventory();

		this.ShowPopup(false);

		string okMsg = string.Format(TableManager.instance.GetStringData("GameUI_Popup_Ok_ChangeAccountName"), GameManager.instance.playerData.accountName);
		PopupManager.instance.ShowOnebuttonPopup(
			string.Empty, 
			okMsg, 
			TableManager.instance.GetStringData("GameUI_Common_Ok"));
	}
}
