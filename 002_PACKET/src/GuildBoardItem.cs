/*
 * Renders one guild board message in a scrolling list and sends its delete and copy-to-notice
 * buttons back to the board window. OnItemUpdate reads the GuildBoardInfo from the item's data,
 * fills the name, date and text labels, and shows each button only when the static permission
 * checks on WindowGuildBoard allow it. Both button handlers first store this item's info as the
 * window's current entry and then start the window's confirmation flow, so the window acts on
 * whichever item was clicked last.
 */
using UnityEngine;

public class GuildBoardItem : ListItem
{
    
    public GameObject	deleteBtnObj;
    public GameObject   noticeBtnObj;

    public UILabel      userNameLabel;
    public UILabel		dateLabel;
    public UILabel		messageLabel;

    public	delegate	void	BoardItemListener(GuildBoardItemData data);
    public	BoardItemListener	OnBoardDelete;

    public override void OnItemUpdate(ListItemData _data)
    {
        base.OnItemUpdate(_data);

        GuildBoardInfo info = (data as GuildBoardItemData).info;

        userNameLabel.text = info.Nickname;

        // CreatedAt must be a string DateTime.Parse accepts; a message from the same server day
        // shows only hours and minutes, while an older one shows year, month and day joined by
        // dots with month and day zero-padded, e.g. month 3 becomes 03.
        System.DateTime date = System.DateTime.Parse(info.CreatedAt);
        System.DateTime nowTime = TimerManager.instance.GetServerTime();

        // The comparison uses the server clock rather than the device clock, and checks Year
        // together with DayOfYear so the same day number in a different year counts as older.
        if (nowTime.Year == date.Year && nowTime.DayOfYear == date.DayOfYear)
        {
            dateLabel.text = date.ToString("HH:mm");
        }
        else
        {
            int year = date.Year;
            int month = date.Month;
            int day = date.Day;
            dateLabel.text = string.Format("{0}.{1:D2}.{2:D2}", year, month, day);
        }

        messageLabel.text = info.Text;

        bool isDeletable = WindowGuildBoard.HaveManagePermission(info);
        deleteBtnObj.SetActive(isDeletable);
        // EventDelegate.Set replaces the onClick list instead of adding to it, so a recycled list
        // item does not pile up handlers each time it is updated.
        EventDelegate.Set(deleteBtnObj.GetComponent<UIButton>().onClick, OnDelete);

        bool isNoticeable = WindowGuildBoard.HaveNoticePermission();
        noticeBtnObj.SetActive(isNoticeable);
        EventDelegate.Set(noticeBtnObj.GetComponent<UIButton>().onClick, OnCopyNotice);
    }

    public void OnDelete()
    {
        GLog.Debug.Log("OnDelete");

        PopupManager.instance.windowGuildBoard.SetCurrentBoardInfo((data as GuildBoardItemData).info);
        PopupManager.instance.windowGuildBoard.OnClickPopupManageItem_Delete();
    }

    public void OnCopyNotice()
    {
        GLog.Debug.Log("OnCopyNotice");

        PopupManager.instance.windowGuildBoard.SetCurrentBoardInfo((data as GuildBoardItemData).info);
        PopupManager.instance.windowGuildBoard.OnClickPopupManageItem_CopyToNotice();
    }
}
