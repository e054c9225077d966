/*
 * Lets the player pick a new account name. The typed name is checked locally, confirmed in a
 * two-button popup, then sent to the server. The reply either ends quietly on error, shows the
 * remaining cooldown as a toast, or applies the name to player data, the HUD, chat and saved
 * preferences before closing. Enabling and disabling the window flags the HUD's main-menu group
 * and attaches or detaches the orientation handler.
 */
using System;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowChangeAccountName)]
public class WindowChangeAccountName : BaseSubWindow {
    UIInput _inputAccountName;
	UISprite m_BackGroundSprite;

    void Awake() 
    {
        // The input starts empty, and the announce text is formatted with the nickname cooldown
        // setting.
        _inputAccountName = transform.Find("InputBox/Input_AccountName").GetComponent<UIInput>();
        _inputAccountName.value = string.Empty;

        UILabelExtensions.SetTextByLocalizedString(transform.Find("InputBox/Label_Msg").GetComponent<UILabel>(), "GameUI_Popup_ChangeAccountName_Announce", TableManager.instance.GetTable<GeneralSetting>().change_nickname_cooltime);

        UIButton okBtn = transform.Find("InputBox/Btn_Ok").GetComponent<UIButton>();
        // A button is wired only when it is found with an onClick list. Binding is by method name
        // string, so renaming OnClickOk or OnCloseButton leaves the button doing nothing.
        if (okBtn && okBtn.onClick != null){
            okBtn.onClick.Add(new EventDelegate(this, "OnClickOk"));
        }

        UIButton cancelBtn = transform.Find("InputBox/Btn_Cancel").GetComponent<UIButton>();
        if (cancelBtn && cancelBtn.onClick != null){
            cancelBtn.onClick.Add(new EventDelegate(this, "OnCloseButton"));
        }
        m_BackGroundSprite = transform.Find("BackGround").GetComponent<UISprite>();
    }

    public override void Close()
    {

    }

    void OnEnable ()
    {
        if(VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowChangeAccountName, true);
        }
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        // The layout runs at once as well as on later orientation events, so the background
        // matches the current screen from the start.
        OnOrientationChanged();
    }

    void OnDisable ()
    {
        if(VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowChangeAccountName, false);
        }
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }
    
    public void OnCloseButton()
    {
        // Cancel only deactivates the object, and deactivating also runs OnDisable.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The checks run in order and stop at the first failure: empty, then equal to the current
    /// name, then blank or containing a space. Example: "Ab c" passes the first two checks and is
    /// rejected by the third.
    /// </summary>
    public void OnClickOk() {
        if (string.IsNullOrEmpty (_inputAccountName.value)) { 
			Overlay.instance.ActivateToastMessageLocalized ("GameUI_Popup_Error_MustInputAccountName");
            return;
        }
        
        if (_inputAccountName.value == GameManager.instance.playerData.accountName) {
			Overlay.instance.ActivateToastMessageLocalized ("GameUI_Popup_Error_CannotInputSameName");
            return;
        }

        if(_inputAccountName.value.Trim().Length == 0 || _inputAccountName.value.Contains(" "))
        {
			Overlay.instance.ActivateToastMessageLocalized ("GameUI_Popup_Error_CannotUseNgWord");
            return;
        }

		// Confirming in the popup calls DoChangeAccountName, while cancel has no callback.
		PopupManager.instance.ShowTwobuttonPopup ( 
			string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_RecheckChangeNickname"), _inputAccountName.value)
			, TableManager.instance.GetStringData("GameUI_Common_Ok"), DoChangeAccountName
			, TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
    }
	
	void DoChangeAccountName()
	{
        // The same handler is given for both callbacks. The name is read from the input at this
        // point, when the player confirms.
        MetaNetworkManager.SendChangeAccountName(OnRecvUpdateNickname, OnRecvUpdateNickname, _inputAccountName.value);
	}

    /// <summary>
    /// Every return path releases the loading indicator. A cooldown reply is recognised by success
    /// being true together with err "change cool time". Any other reply that passes the error check
    /// falls through and applies the name.
    /// </summary>
    public void OnRecvUpdateNickname(object req, ApiClient client) {

        MetaNetworkManager.Log(client.debugLogString);

        ChangeNickname changeNickName = (ChangeNickname)req;
        if (changeNickName != null) {

            if( changeNickName.response == null || string.IsNullOrEmpty( changeNickName.responseErrorText ) == false)
            {
                Overlay.instance.DeactivateLoadingIndicatorReq(req);
                return ;
            }
            if (changeNickName.response.success == true && changeNickName.response.err == "change cool time") {		
                DateTime nameChangedAt = DateTime.MinValue;
                // An unreadable LastChangedAt shows a code-error toast instead of a time.
                if (DateTime.TryParse(changeNickName.response.LastChangedAt, out nameChangedAt) == false)
                {
                    Overlay.instance.ActivateToastMessageLocalized ("GameUI_Common_CodeError");
                    Overlay.instance.DeactivateLoadingIndicatorReq(req);
                    return;
                }

                // The time left is last change plus cooldown days minus server time. For example,
                // with a 30-day cooldown and a change made 28.5 days ago, diff is 1 day 12 hours,
                // so the Days branch shows 1.
                nameChangedAt = nameChangedAt.AddDays( TableManager.instance.GetTable<GeneralSetting>().change_nickname_cooltime );
                TimeSpan diff = nameChangedAt - TimerManager.instance.GetServerTime();
                string timeStr = string.Empty;
                
                // Days and hours are used from 1, minutes only above 1. Anything smaller falls
                // through, and the final case always shows 1 minute.
                if (diff.Days >= 1)
                {                   
                    timeStr = string.Format(TableManager.instance.GetStringData("GameUI_Popup_CannotChangeNicknameNotYet_D"), diff.Days);
                }
                else if(diff.Hours >= 1)
                {
                    timeStr = string.Format(TableManager.instance.GetStringData("GameUI_Popup_CannotChangeNicknameNotYet_H"), diff.Hours);
                }
                else if (diff.Minutes > 1)
                {
                    timeStr = string.Format(TableManager.instance.GetStringData("GameUI_Popup_CannotChangeNicknameNotYet_M"), diff.Minutes);
                }
                else
                {
                    timeStr = string.Format(TableManager.instance.GetStringData("GameUI_Popup_CannotChangeNicknameNotYet_M"), 1);
                }
                
                Overlay.instance.ActivateToastMessage (timeStr);
                Overlay.instance.DeactivateLoadingIndicatorReq(req);
                return;  
            }
        }

        // Takes the name from the input field at reply time and stores it in player data. It then
        // updates the HUD, chat and the saved NickName preference, closes the window and unpauses
        // the scenario.
        EventManager.Instance.TriggerCustomEvent("CUSTOMEVENT_PACKET_SUCCESS");
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        GameManager.instance.playerData.accountName = _inputAccountName.value;
        VillageHud.instance.GetVillageHudUI().UpdateAccountName();
        ChatManager.instance.SetMyName(GameManager.instance.playerData.accountName);

        GamePlayProperty.SecureSavePlayerPrefString ("NickName", GameManager.instance.playerData.accountName); 


        SetWindowActive(false);
        ScenarioControlMgr.Instance.SetActiveScenarioPause(false);
    }

    public override void OnClickBackButton()
    {
        // Back closes this sub window without sending anything.
        SetWindowActive(false);
    }

    public void OnOrientationChanged()
    {
        // The background is stretched to the UI root size in both orientations.
        m_BackGroundSprite.width = RotationManager.Instance.uirootWidth;
        m_BackGroundSprite.height = RotationManager.Instance.uirootHeight;

        if(RotationManager.Instance.isLandscape == true)
        {
        }
    }
}
