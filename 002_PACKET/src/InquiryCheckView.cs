/*
 * Shows a read-only confirmation of an inquiry filled in by InquiryView, then sends it to the
 * server. SetInquiryData copies the entered values into labels and this object's own fields.
 * OnClickOK turns those values into a request and sends it through MetaNetworkManager, with
 * OnRecvInquiry as the response handler. Cancel switches back to the editable InquiryView.
 */
using UnityEngine;

public class InquiryCheckView : MonoBehaviour
{
    public GameObject optionMain;
    public UILabel userIDLabel;
    public UILabel userNameLabel;
    public UILabel userMailLabel;
    public UILabel userMailCheckLabel;
    public GameObject needReplyObj;
    public UILabel inquiryTypeLabel;
    public UILabel inquiryTextLabel;
    public InquiryView inquirtView;

    /// <summary>
    /// Whether the sender wants a reply; it can still be toggled on this screen before sending.
    /// </summary>
    private bool _needReply = true;
    private int _inquiryType;

    /// <summary>
    /// When true, pressing OK on the success popup quits the application.
    /// </summary>
    public bool sendAndQuit = false;

    public void SetInquiryData(
        string userID,
        string userName,
        string mailAddress,
        string mailCheckAddress,
        bool needReply,
        int inquiryType,
        string inpuiryText
        )
    {
        this.userIDLabel.text = userID;
        this.userNameLabel.text = userName;
        this.userMailLabel.text = mailAddress;
        this.userMailCheckLabel.text = mailCheckAddress;
        this._needReply = needReply;
        // Refreshes the reply checkbox at once so it matches the flag just stored.
        this.SetNeedReplayButtonState();
        this._inquiryType = inquiryType;
        this.SetInquiryTypeButtonState();
        this.inquiryTextLabel.text = inpuiryText;
    }

    private void SetNeedReplayButtonState()
    {
        // The "Check" child is shown while no reply is wanted, so it is inverted from _needReply.
        this.needReplyObj.transform.Find("Check").gameObject.SetActive(!this._needReply);
    }

    private void SetInquiryTypeButtonState()
    {
        // Borrows InquiryView's mapping, so both screens show the same text for a type.
        this.inquiryTypeLabel.text = this.inquirtView.GetInquiryTypeText(this._inquiryType);
    }

    public void OnClickNeedReply()
    {
        this._needReply = !this._needReply;
        this.SetNeedReplayButtonState();
    }

    public void OnClickCancel()
    {
        this.inquirtView.gameObject.SetActive(true);
        this.gameObject.SetActive(false);
    }

    public void OnClickOK()
    {
        // An empty or whitespace-only address is sent as "Noreply".
        string mailAddress = this.userMailLabel.text.Trim();
        if(string.Empty == mailAddress)
        {
            mailAddress = "Noreply";
        }

        string inquiryBodyType = "Feedback";
        // Type 1, and any value not listed here, falls back to "Feedback"; for example, type 3 is
        // sent as "Specification".
        switch (this._inquiryType)
        {
            case 2: inquiryBodyType = "Billing"; break;
            case 3: inquiryBodyType = "Specification"; break;
            case 4: inquiryBodyType = "Error"; break;
        }

        // Appends app and device details below a dashed separator so each message carries its own
        // diagnostics.
        string messageBody = this.inquiryTextLabel.text;

        messageBody = messageBody + "\n\n\n" +
            "----------" +
            "\nApp Version Name : " + PlatformManager.Instance.GetAppVersionName() +
            "\nApp Version Code : " + PlatformManager.Instance.GetAppVersionCode() +
            "\nDevice Model : " + SystemInfo.deviceModel + 
            "\nDevice OS : " + SystemInfo.operatingSystem +
            "\n----------";

        // The reply flag is inverted on the wire: wanting a reply sends 0, not wanting one sends
        // 1.
        MetaNetworkManager.SendInquiry(OnRecvInquiry,
            mailAddress, this.userIDLabel.text, this.userNameLabel.text, inquiryBodyType, (this._needReply) ? 0 : 1, messageBody);
    }

    public void OnRecvInquiry(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        // Clears the loading indicator tied to this request before the result is checked.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        var response = ((PktCustomerSupport)req).response;
        // Only a successful response gets feedback; on failure the screen stays as it is.
        if (response.success == true)
        {
            PopupManager.instance.ShowOnebuttonPopup(
                string.Empty,
                TableManager.instance.GetStringData("GameUI_Inquiry_Success"),
                TableManager.instance.GetStringData("GameUI_Common_Ok"),
                OnClickPopupSuccess);

        }
    }

    public void OnClickPopupSuccess()
    {
        if (this.sendAndQuit == true)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Closes both inquiry screens and shows the option menu again.
    /// </summary>
    public void InquirySuccessCallback()
    {
        this.optionMain.SetActive(true);
        this.inquirtView.gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }
}
