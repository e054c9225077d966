/*
 * An app-rating prompt. Show sets the localized button labels, wires both buttons and activates
 * the popup. Yes records DONE against the current app version code, opens the store page for iOS
 * or Android and then shows a one-button message. No records LATER and hands the cancel to
 * PopupManager.
 */
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopupAppraisal)]
public class PopupAppraisal : BasePopup
{
    public UILabel	btnNoLabel;
    public UIButton	btnNo;
    public UILabel	btnYesLabel;
    public UIButton	btnYes;

    void Awake()
    {
    }

    public override void Init(object init)
    {
    }

    public override void Close()
    {
    }

    public void Show()
    {
        btnNoLabel.SetTextByLocalizedString( "GameUI_Common_NextAppraisal" );
        btnYesLabel.SetTextByLocalizedString( "GameUI_Common_Appraisal" );

        // EventDelegate.Set replaces any handlers already on the button, so calling Show again
        // does not stack duplicate clicks.
        EventDelegate.Set( btnNo.onClick, OnClickCloseButton );
        EventDelegate.Set( btnYes.onClick, OnClickOkButton );
        gameObject.SetActive( true );
    }

    //리뷰
    void OnClickOkButton()
    {
        UIHelper.instance.SetAppAppraisalInfo( PlatformManager.Instance.GetAppVersionCode(), UIHelper.AppAppraisalState.DONE );
        if (GameManager.instance.GetOSType() == OSType.ios)
        {
            string url = PatchManager.Instance.GetIOSMarketURL();
            url += "?action=write-review"; //IOS는 리뷰 바로가기 지원
            Application.OpenURL( url );
        }
        else if(GameManager.instance.GetOSType() == OSType.android)
        {
            // Any other OS type opens no page but still records DONE and shows the message.
            Application.OpenURL( PatchManager.Instance.GetAndroidMarketURL() );
        }

		PopupManager.instance.OnClickOkButton();
		// The follow-up popup has an empty title and a null callback.
		PopupManager.instance.ShowOnebuttonPopup(
			string.Empty,
			TableManager.instance.GetStringData( "GameUI_Popup_Ok_AppraisalMsg" ),
			TableManager.instance.GetStringData( "GameUI_Common_Ok" ),
			null);
    }

    //다음에
    void OnClickCloseButton()
    {
        UIHelper.instance.SetAppAppraisalInfo( PlatformManager.Instance.GetAppVersionCode(), UIHelper.AppAppraisalState.LATER );
        PopupManager.instance.OnClickCancelButton();
    }
}
