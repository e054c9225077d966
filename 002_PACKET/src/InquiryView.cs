/*
 * Lets the player fill in a support inquiry: reply preference and email twice, a type chosen from
 * a dropdown list, and free text. Start fills the account labels from the current player data and
 * sets placeholder texts from the string tables. The type buttons and the reply toggle update
 * private state and the button visuals. OnClickOK validates that state, passes it to
 * InquiryCheckView for confirmation, then hides this screen.
 */
using UnityEngine;

public class InquiryView : MonoBehaviour
{
    public UILabel userIDLabel;
    public UILabel userNameLabel;
    public UIInput userMailInput;
    public UIInput userMailCheckInput;
    public UIButton needReplyButton;
    public UIButton inquiryTypeButton;
    public GameObject inquiryTypeListObj;
    public UIInput inquiryTextInput;
    public InquiryCheckView inquirtCheckView;

    private bool _needReply = true;
    /// <summary>
    /// 0 means no type has been chosen yet; the dropdown buttons set it to 1 to 4.
    /// </summary>
    private int _inquiryType = 0;

    void Start()
    {
        // Resets to a reply being wanted and no type chosen whenever the screen starts.
        this._needReply = true;
        this._inquiryType = 0;

        this.userIDLabel.text = GameManager.instance.playerData.userId;
        this.userNameLabel.text = GameManager.instance.playerData.accountName;

        this.userMailInput.defaultText = TableManager.instance.GetStringData("GameUI_WindowOption_Inquiry_Input_Email");
        this.userMailCheckInput.defaultText = TableManager.instance.GetStringData("GameUI_WindowOption_Inquiry_Input_Check_Email");
        this.inquiryTypeButton.transform.Find("Label").GetComponent<UILabel>().text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Inquiry_TypeSelect") + "+++";
        this.inquiryTextInput.defaultText = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_EmptyList_InputMsg");

        this.SetNeedReplayButtonState();
        this.SetInquiryTypeButtonState();
    }

    private void SetNeedReplayButtonState()
    {
        // Same inverted convention as the confirmation screen: "Check" is visible while no reply
        // is wanted.
        this.needReplyButton.transform.Find("Check").gameObject.SetActive(!this._needReply);
    }

    private void SetInquiryTypeButtonState()
    {
        this.inquiryTypeButton.transform.Find("Label").GetComponent<UILabel>().text = this.GetInquiryTypeText(this._inquiryType);
    }

    /// <summary>
    /// Maps a type number to localized text; 0 or any value outside 1 to 4 returns the "choose a
    /// type" prompt. InquiryCheckView also calls this method.
    /// </summary>
    public string GetInquiryTypeText(int inquiryType)
    {
        string text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Inquiry_TypeSelect");
        switch (inquiryType)
        {
            case 1: text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowOption_InquiryType01"); break;
            case 2: text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowOption_InquiryType02"); break;
            case 3: text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowOption_InquiryType03"); break;
            case 4: text = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowOption_InquiryType04"); break;
        }

        return text;
    }

    public void OnClickNeedReply()
    {
        this._needReply = !this._needReply;
        this.SetNeedReplayButtonState();
    }

    public void OnClickInquiryTypeButton()
    {
        // Each press toggles the type list, opening it when closed and closing it when open.
        this.inquiryTypeListObj.SetActive(!this.inquiryTypeListObj.activeSelf);
    }

    public void OnClickInquiryTypeSelect()
    {
        // Closes the list and leaves the current type as it was.
        this.inquiryTypeListObj.SetActive(false);
    }

    public void OnClickInquiryTypeSelect1()
    {
        this._inquiryType = 1;
        this.SetInquiryTypeButtonState();
        this.inquiryTypeListObj.SetActive(false);
    }

    public void OnClickInquiryTypeSelect2()
    {
        this._inquiryType = 2;
        this.SetInquiryTypeButtonState();
        this.inquiryTypeListObj.SetActive(false);
    }

    public void OnClickInquiryTypeSelect3()
    {
        this._inquiryType = 3;
        this.SetInquiryTypeButtonState();
        this.inquiryTypeListObj.SetActive(false);
    }

    public void OnClickInquiryTypeSelect4()
    {
        this._inquiryType = 4;
        this.SetInquiryTypeButtonState();
        this.inquiryTypeListObj.SetActive(false);
    }

    public void OnClickOK()
    {
        // The email is only required when a reply is wanted; without a reply both fields may stay
        // empty.
        if(this._needReply == true)
        {
            if (string.Empty == this.userMailInput.value.Trim())
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_Empty_InquiryMail");
                return;
            }

            if (this.userMailInput.value.Trim() != this.userMailCheckInput.value.Trim())
            {
                Overlay.instance.ActivateToastMessageLocalized("GameUI_InquiryMail_Error");
                return;
            }
        }

        // Blocks sending until a type from 1 to 4 has been picked.
        if(0 >= this._inquiryType)
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Inquiry_TypeSelect");
            return;
        }

        // Rejects text that is empty or only whitespace.
        if(string.Empty == this.inquiryTextInput.value.Trim())
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Empty_InquiryText");
            return;
        }

        this.inquirtCheckView.gameObject.SetActive(true);
        // The raw, untrimmed input values are passed on; the confirmation screen trims the email
        // itself when sending.
        this.inquirtCheckView.SetInquiryData(
            this.userIDLabel.text,
            this.userNameLabel.text,
            this.userMailInput.value,
            this.userMailCheckInput.value,
            this._needReply,
            this._inquiryType,
            this.inquiryTextInput.value
            );
        // Hides this screen only after every check has passed and the data has been passed on.
        this.gameObject.SetActive(false);
    }
}
