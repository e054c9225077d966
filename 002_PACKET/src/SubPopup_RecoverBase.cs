/*
 * Drives a recovery popup where the player can revive with diamonds or an item, chosen in a
 * checkbox group, or cancel, watch, retry or give up. The first SetupHandler call looks up child
 * labels, anchors and buttons by path and wires the buttons. Revive goes through OnClickRevive,
 * which turns the checked box into a RECOVER_TYPE; the other four buttons call their callbacks
 * directly. SetNumbers fills the owned and required counts, and SetMyInfoPosition switches on the
 * anchors of the owned-count boxes.
 */
using UnityEngine;

public class SubPopup_RecoverBase : MonoBehaviour 
{
    UI_CheckBoxGroup selectItem;

    UILabel reviveCashCount;
    UILabel reviveItemCount;
    UILabel retryApCount;

    UILabel myDiaCount;
    UILabel myItemCount;
    UILabel myApCount;
    UILabel myRetryCount;

    UIButton reviveButton;
    UIButton cancelButton;

    UIButton watchButton;
    UIButton retryButton;
    UIButton retireButton;

    UIAnchor anchorDia;
    UIAnchor anchorItem;
    UIAnchor anchorAp;
    UIAnchor anchorRetry;

    System.Action<RECOVER_TYPE>  onClickRevive;

    EventDelegate.Callback onClickCancel;
    EventDelegate.Callback onClickWatch;
    EventDelegate.Callback onClickRetry;
    EventDelegate.Callback onClickRetire;

    /// <summary>
    /// Makes Initialize run its path lookups once, so later SetupHandler calls reuse the cached
    /// references.
    /// </summary>
    bool initialized = false;

    /// <summary>
    /// Not stored: each read asks the checkbox group again, so it reflects the selection at click
    /// time.
    /// </summary>
    RECOVER_TYPE recoverType
    {
        get
        {
            return GetRecoverType();
        }
    }

    void Initialize()
    {
        if( initialized == true )
            return;

        initialized = true;

        selectItem = transform.Find("RecoverBox").FindComponent<UI_CheckBoxGroup>();

        reviveCashCount = transform.Find("RecoverBox/BtnDia/Count").FindComponent<UILabel>();
        reviveItemCount = transform.Find("RecoverBox/BtnItem/Count").FindComponent<UILabel>();
        retryApCount = transform.Find("BtnRetry/KeyCount").FindComponent<UILabel>();

        myDiaCount = transform.Find("DiaCountBox/Count").FindComponent<UILabel>();
        myItemCount = transform.Find("ItemCountBox/Count").FindComponent<UILabel>();
        myApCount = transform.Find("KeyCountBox/Count").FindComponent<UILabel>();
        myRetryCount = transform.Find("RecoverCountBox/Count").FindComponent<UILabel>();

        anchorDia = transform.Find("DiaCountBox").FindComponent<UIAnchor>();
        anchorItem = transform.Find("ItemCountBox").FindComponent<UIAnchor>();
        anchorAp = transform.Find("KeyCountBox").FindComponent<UIAnchor>();
        anchorRetry = transform.Find("RecoverCountBox").FindComponent<UIAnchor>();

        reviveButton = transform.Find("BtnOk").FindComponent<UIButton>();
        cancelButton = transform.Find("BtnNo").FindComponent<UIButton>();

        watchButton = transform.Find("BtnWatch").FindComponent<UIButton>();
        retryButton = transform.Find("BtnRetry").FindComponent<UIButton>();
        retireButton = transform.Find("BtnGiveUp").FindComponent<UIButton>();
    }

    /// <summary>
    /// Must run before SetNumbers to fill the labels, because only this calls Initialize; until
    /// then every label field is null and the setters skip it.
    /// </summary>
    public void SetupHandler(System.Action<RECOVER_TYPE> reviveHandler, EventDelegate.Callback cancelHandler, EventDelegate.Callback watchHandler, EventDelegate.Callback retryHandler, EventDelegate.Callback retireHandler)
    {
        Initialize();

        onClickRevive = reviveHandler;

        onClickCancel = cancelHandler;
        onClickWatch = watchHandler;
        onClickRetry = retryHandler;
        onClickRetire = retireHandler;

        reviveButton.SetButtonClickEvent(new EventDelegate(OnClickRevive));
        cancelButton.SetButtonClickEvent(new EventDelegate(onClickCancel));

        watchButton.SetButtonClickEvent(new EventDelegate(onClickWatch));
        retryButton.SetButtonClickEvent(new EventDelegate(onClickRetry));
        retireButton.SetButtonClickEvent(new EventDelegate(onClickRetire));

        // Resets the selection to the diamond option each time handlers are set, so revive
        // defaults to DIA.
        if (selectItem != null)
            selectItem.SetCheckBoxState((int)RECOVER_TYPE.DIA, true);
    }

    /// <summary>
    /// The checked index is cast straight to the enum, so the checkbox order must match
    /// RECOVER_TYPE values; without a group the result is DIA.
    /// </summary>
    RECOVER_TYPE GetRecoverType()
    {
        if (selectItem == null)
            return RECOVER_TYPE.DIA;

        return (RECOVER_TYPE)selectItem.GetSelectCheckBoxIndex();
    }

    void OnClickRevive()
    {
        // With no revive handler, the button does nothing.
        if (onClickRevive != null)
        {
            onClickRevive(recoverType);
        }
    }

    void SetRevivalCount(int inCount, int inMax)
    {
        if( myRetryCount == null)
            return;

        string countText = string.Format("{0}/{1}", inCount, inMax);

        // A negative count means no limit, so the localized text replaces the count; otherwise,
        // for example, 2 of 3 shows as "2/3".
        if (inCount < 0)
            countText = TableManager.instance.GetStringData("GameUI_Limitless");


        myRetryCount.SetTextByLocalizedString("GameUI_WindowNestResult_RecoverLimitCount", countText);
    }

    void SetAdventurePoint(int inCount)
    {
        SetLabelNumber(myApCount, inCount);
    }

    void SetDiaCount(int inCount)
    {
        SetLabelNumber(myDiaCount, inCount);
    }

    void SetItemCount(int inCount)
    {
        SetLabelNumber(myItemCount, inCount);
    }

    void SetRequireDiaCount(int inCount)
    {
        SetRequireLabelNumber(reviveCashCount, inCount);
    }

    void SetRequireItemCount(int inCount)
    {
        SetRequireLabelNumber(reviveItemCount, inCount);
    }

    void SetRequireApCount(int inCount)
    {
        SetRequireLabelNumber(retryApCount, inCount);
    }

    void SetLabelNumber(UILabel inLabel, int inCount)
    {
        if (inLabel == null)
            return;

        // "N0" adds group separators and drops decimals under the current culture, for example
        // 12345 becomes "12,345".
        inLabel.text = inCount.ToString("N0");
    }

    void SetRequireLabelNumber(UILabel inLabel, int inCount)
    {
        if (inLabel == null)
            return;

        // Required costs get an "x " prefix, for example 1500 becomes "x 1,500".
        inLabel.text = string.Format("x {0}", inCount.ToString("N0"));
    }

    public void SetMyInfoPosition()
    {
        SetAnchor(anchorDia);
        SetAnchor(anchorAp);
        SetAnchor(anchorRetry);
        SetAnchor(anchorItem);
    }

    /// <summary>
    /// Only enables; nothing here disables an anchor again.
    /// </summary>
    void SetAnchor(UIAnchor inAnchor)
    {
        if (inAnchor != null)
            inAnchor.enabled = true;

    }

    /// <summary>
    /// These parameters hide the label fields of the same names, but the setters still write to the
    /// fields; cash counts go to the diamond labels.
    /// </summary>
    public void SetNumbers(int myApCount, int myItemCount, int myCashCount, int myRevivalCount, int revivalMax, int requireAp, int requireCash, int requireItem)
    {
        SetAdventurePoint(myApCount);

        SetItemCount(myItemCount);
        SetDiaCount(myCashCount);
        SetRevivalCount(myRevivalCount, revivalMax);

        SetRequireApCount(requireAp);
        SetRequireDiaCount(requireCash);
        SetRequireItemCount(requireItem);

    }
}
