/*
 * Drives one weekly-quest button. SetWeeklyData maps a chapter to a day of the week and fills in
 * its image, title and price. While the object is enabled, a coroutine calls RefreshState every
 * second to switch between a locked price view and a countdown. Clicking a locked button asks for
 * confirmation, then CheckOpenCondition checks the player's cash or gold and sends an open
 * request. OnRecvOpenWeeklyQuest applies the server reply and re-runs SetConditionData for the
 * entry matching this button's day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ButtonWeeklyMissionItem : MonoBehaviour
{
    /// <summary>
    /// One flag per day, indexed Monday first: RefreshState reads index 0 on Monday and index 6 on
    /// Sunday, and a value of 1 means the quest is open that day.
    /// </summary>
    private List<int> _weekDays;
    private System.DayOfWeek _dayOfWeek;
    private UISprite _weekSprite;
    private UISprite _weekTextSprite;
    private UILabel _weekLabel;
    private GameObject _priceBoxObject;
    private UILabel _priceLabel;
    private UISprite _priceIcon;
    private bool _useCash;
    private int _priceCount;
    private GameObject _remainTimeBoxObject;
    private UILabel _remainTimeLabel;
    private GameObject _lockObject;
    /// <summary>
    /// Set from a purchased opening; RefreshState treats the button as open while server time is
    /// before _openedEndTime.
    /// </summary>
    private bool _opened;
    private System.DateTime _openedEndTime;
    private Coroutine _refreshCoroutine;

    /// <summary>
    /// Maps each DayOfWeek to a localization key, and returns an empty string for any value outside
    /// Sunday through Saturday.
    /// </summary>
    private string GetWeekString(System.DayOfWeek dayOfWeek)
    {
        switch (dayOfWeek)
        {
            case System.DayOfWeek.Sunday:
                return "GameUI_Common_Sun";
            case System.DayOfWeek.Monday:
                return "GameUI_Common_Mon";
            case System.DayOfWeek.Tuesday:
                return "GameUI_Common_Tues";
            case System.DayOfWeek.Wednesday:
                return "GameUI_Common_Wednes";
            case System.DayOfWeek.Thursday:
                return "GameUI_Common_Thurs";
            case System.DayOfWeek.Friday:
                return "GameUI_Common_Fri";
            case System.DayOfWeek.Saturday:
                return "GameUI_Common_Satur";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Looks up child objects by fixed paths, so a missing child throws here. Unity runs Awake
    /// before OnEnable, so these references exist when the refresh coroutine first runs.
    /// </summary>
    private void Awake()
    {
        if (_weekSprite == null)
            _weekSprite = transform.Find("ButtonImg").GetComponent<UISprite>();
        if (_weekLabel == null)
            _weekLabel = transform.Find("Title").GetComponent<UILabel>();
        if (_weekTextSprite == null)
            _weekTextSprite = transform.Find("Icon").GetComponent<UISprite>();
        if (_priceBoxObject == null)
            _priceBoxObject = transform.Find("PriceBox").gameObject;
        if (_priceIcon == null)
            _priceIcon = transform.Find("PriceBox/Icon").GetComponent<UISprite>();
        if (_priceLabel == null)
            _priceLabel = transform.Find("PriceBox/Price").GetComponent<UILabel>();
        if (_remainTimeBoxObject == null)
            _remainTimeBoxObject = transform.Find("TimerBox").gameObject;
        if (_remainTimeLabel == null)
            _remainTimeLabel = transform.Find("TimerBox/Timer").GetComponent<UILabel>();
        if (_lockObject == null)
            _lockObject = transform.Find("Lock").gameObject;
    }

    private void Start()
    {
        UIButton button = _weekSprite.GetComponent<UIButton>();
        // The NGUI EventDelegate finds its handler by this name string, so renaming OnClickButton
        // disconnects the click without a compile error.
        button.onClick.Add(new EventDelegate(this, "OnClickButton"));
    }

    private void OnEnable()
    {
        // Restarted on every enable. Until SetWeeklyData has run, _weekDays is null and the button
        // shows as locked.
        _refreshCoroutine = StartCoroutine(CrtRefreshState());
    }

    private void OnDisable()
    {
        if (_refreshCoroutine != null)
        {
            StopCoroutine(_refreshCoroutine);
            // Clearing the handle keeps a later OnDisable from stopping the same coroutine a
            // second time.
            _refreshCoroutine = null;
        }
    }

    /// <summary>
    /// Only the exact Type "Cash" selects cash; any other value selects gold. Opened.End goes
    /// through DateTime.Parse, which throws on text it cannot read. The closing RefreshState
    /// updates the display immediately rather than on the next tick.
    /// </summary>
    private void SetConditionData(JsonWeeklyQuest weeklyQuestData)
    {
        if (weeklyQuestData.OpenCondition.Type == "Cash")
        {
            _priceIcon.spriteName = "icon_cash";
            _useCash = true;
        }
        else
        {
            _priceIcon.spriteName = "icon_gold";
            _useCash = false;
        }

        _priceCount = weeklyQuestData.OpenCondition.Count;
        _priceLabel.text = weeklyQuestData.OpenCondition.Count.ToString();
        if (weeklyQuestData.Opened != null)
        {
            _opened = true;
            _openedEndTime = System.DateTime.Parse(weeklyQuestData.Opened.End);
        }
        else
        {
            _opened = false;
        }

        RefreshState();
    }

    public void SetWeeklyData(JsonWeeklyQuest weeklyQuestData)
    {
        // ChapterId must be an integer string or int.Parse throws. The chapter row is looked up
        // with the full id, before the modulo below.
        int weeklyId = int.Parse(weeklyQuestData.ChapterId);

        QuestTable questTable = TableManager.instance.GetTable<QuestTable>();
        QuestTable.ChapterData chapterData = questTable.GetweekChapterData(weeklyId);

		// Reduces the id to a day: 7 becomes 0 (Sunday) and 3 stays 3 (Wednesday). The same number
		// names the icon sprite, for example icon_week_0 for chapter 7.
		weeklyId %= 7;
        _dayOfWeek = (System.DayOfWeek) weeklyId;
        _weekDays = weeklyQuestData.WeekDays;

        _weekSprite.spriteName = chapterData.chapterImageSprite;
        _weekLabel.SetTextByLocalizedString(chapterData.chapterNameID);
        _weekTextSprite.spriteName = string.Format("icon_week_{0}", weeklyId);

        SetConditionData(weeklyQuestData);
    }

    /// <summary>
    /// Runs until OnDisable stops it or the object is destroyed.
    /// </summary>
    IEnumerator CrtRefreshState()
    {
        while (true)
        {
            RefreshState();
            yield return new WaitForSeconds(1.0f);
        }
    }

    private void RefreshState()
    {
        System.DateTime now = TimerManager.instance.GetServerTime();
        // Shifts today's day to Monday-first numbering: Monday (1) becomes 0, and Sunday (0)
        // becomes -1, which the check below wraps to 6. This local hides the field of the same
        // name, so the field keeps the chapter's day.
        System.DayOfWeek _dayOfWeek = now.DayOfWeek - 1;
        if (_dayOfWeek < 0)
        {
            _dayOfWeek += 7;
        }

        bool isOpen = false;
        int restHour = 0;
        int restMin = 0;
        int restSec = 0;
        // If the list is shorter than today's index, the day counts as not scheduled.
        if (_weekDays != null && _weekDays.Count > (int) _dayOfWeek)
        {
            if (_weekDays[(int) _dayOfWeek] == 1)
            {
                isOpen = true;
                // A scheduled day counts down to the start of the day after DateTime.Today. For
                // example, at 21:30:15 the countdown is 02:29:45.
                System.TimeSpan resetTimeSpan = System.DateTime.Today.AddDays(1) - now;
                restHour = resetTimeSpan.Hours;
                restMin = resetTimeSpan.Minutes;
                restSec = resetTimeSpan.Seconds;
            }
        }
            
        // A purchased opening also opens the button, but only strictly before its end time.
        if (_opened && now < _openedEndTime)
        {
            isOpen = true;
            System.TimeSpan resetTimeSpan = new System.TimeSpan(_openedEndTime.Ticks - now.Ticks);
            int openedRestHour = resetTimeSpan.Hours;
            int openedRestMin = resetTimeSpan.Minutes;
            int openedRestSec = resetTimeSpan.Seconds;
            // Compares both remaining times in seconds and keeps the longer one. For example,
            // 02:00:00 to the daily reset versus 05:10:00 on the purchase shows 05:10:00.
            if (openedRestHour * 3600 + openedRestMin * 60 + openedRestSec > restHour * 3600 + restMin * 60 + restSec)
            {
                restHour = openedRestHour;
                restMin = openedRestMin;
                restSec = openedRestSec;
            }
        }
        
        // OnClickButton later reads the timer box's active state set here as its open flag.
        if (isOpen)
        {
            _lockObject.SetActive(false);
            _priceBoxObject.SetActive(false);
            _remainTimeBoxObject.SetActive(true);

            string timeText = string.Format("{0:00}:{1:00}:{2:00}", restHour, restMin, restSec);
            _remainTimeLabel.text = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Time"), timeText);
        }
        else
        {
            _lockObject.SetActive(true);
            _priceBoxObject.SetActive(true);
            _remainTimeBoxObject.SetActive(false);
        }
    }

    private void OnClickButton()
    {
        // This state comes from the last RefreshState, so it can be up to a second old.
        if (_remainTimeBoxObject.activeSelf)
        {
            // 이미 열려 있을 때
			int weekDayNum = (int) _dayOfWeek;
			// Converts the day back to a chapter id: Monday through Saturday keep 1 to 6, and
			// Sunday's 0 becomes 7. The id is handed over through a static field before the window
			// is pushed.
			if (_dayOfWeek == System.DayOfWeek.Sunday) weekDayNum = 7;
			WindowWeeklyQuest.selectedWeeklyId = weekDayNum;
			WindowManager.instance.PushWindow<WindowWeeklyQuest>();
        }
        else
        {
            // 열기 시도
            int weekDayNum = (int) _dayOfWeek;
            if (_dayOfWeek == System.DayOfWeek.Sunday) weekDayNum = 7;
			QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetweekChapterData(weekDayNum);
			
			// If the table has no chapter for this day, the click does nothing.
			if (chapterData != null)
			{
				string priceName = string.Empty;
				if (_useCash)
					priceName = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_GiftBox_Cash"), _priceCount);
				else
					priceName = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_GiftBox_Gold"), _priceCount);
				
				string message = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_YesNo_WeeklyOpen"), priceName, TableManager.instance.GetTable<String2Table>().GetStringData(chapterData.chapterNameID));
				
				// Only the Yes button continues to the purchase check; No passes a null action.
				PopupManager.instance.ShowTwobuttonPopup(message, TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Yes"), () =>
        		{
					CheckOpenCondition(chapterData);
        		}, TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_No"), null);
			}
        }
    }
	
	/// <summary>
	/// The player needs at least the price, so an equal balance passes. On a shortfall it shows a
	/// toast looked up by key and sends nothing. Otherwise it sends the chapter id with
	/// OnRecvOpenWeeklyQuest as the callback.
	/// </summary>
	public void CheckOpenCondition(QuestTable.ChapterData chapterData)
	{
        // 주간 퀘스트 오픈 조건 확인
        string message = string.Empty;
        if (_useCash)
        {
            if (_priceCount > GameManager.instance.playerData.cash)
            {
                message = "GameUI_Popup_Toast_NotEnoughDia";
            }
        }
        else
        {
            if (_priceCount > GameManager.instance.playerData.gold)
            {
                message = "GameUI_Popup_Toast_NotEnoughGold";
            }
        }

        if (!string.IsNullOrEmpty(message))
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetTable<String2Table>().GetStringData(message));
        }
        else
        {
            MetaNetworkManager.SendOpenWeeklyQuest(OnRecvOpenWeeklyQuest, chapterData.chapterID.ToString());
        }
	}

        public void OnRecvOpenWeeklyQuest(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        // The loading indicator is dismissed first. If req is not a PktOpenWeeklyQuest, nothing
        // else changes.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktOpenWeeklyQuest pktOpenQuest = req as PktOpenWeeklyQuest;
        if (pktOpenQuest != null)
        {
            GameManager.instance.playerData.UpdatePayCash(pktOpenQuest.response.Cash);
            GameManager.instance.playerData.UpdateFreeCash(pktOpenQuest.response.Free_cash);
            GameManager.instance.playerData.UpdateGold(pktOpenQuest.response.Gold);

            GameManager.instance.playerData.needToUpdate = true;

            // Replaces the whole list with the server's copy. Each entry whose ChapterId mod 7
            // equals this button's day re-applies its condition data, which updates _opened and
            // refreshes the display.
            GameManager.instance.playerData.weeklyQuestList = pktOpenQuest.response.WeeklyQuest;

            for (int i=0; i<GameManager.instance.playerData.weeklyQuestList.Count; ++i)
            {
                int weeklyId = int.Parse(GameManager.instance.playerData.weeklyQuestList[i].ChapterId);
                weeklyId %= 7;

                if ((int)_dayOfWeek == weeklyId)
                {
                    SetConditionData(GameManager.instance.playerData.weeklyQuestList[i]);
                }
            }
        }
    }
}
