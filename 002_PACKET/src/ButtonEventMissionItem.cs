/*
 * Drives one event-chapter button: it shows the chapter's image and name, its date range, the
 * clears left, and a countdown, and it locks or unlocks the button from the server clock. Awake
 * caches the child widgets and sets the chapter id to -1, which marks the item as having no data.
 * SetEventChapterData then loads the schedule (date range, Monday-first weekday flags and optional
 * daily time windows) and refreshes once. RefreshState runs again on enable and about once a
 * second from Update, choosing clickability and a countdown target. OnClickButton checks the date
 * range again before it opens the event-quest window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ButtonEventMissionItem : MonoBehaviour
{
	// Private
	private class EventQuestOpenTime
	{
		public DateTime Start;
		public DateTime End;
	}

	/// <summary>
	/// -1 means no data has been assigned yet, and RefreshState returns at once while it holds.
	/// </summary>
	private int _chapterId;
	private DateTime _startTime;
	private DateTime _endTime;
	/// <summary>
	/// Flags indexed Monday = 0 through Sunday = 6, matching the remap in RefreshState; 1 marks an
	/// open day and any other value a closed one. At least seven entries are read.
	/// </summary>
	private List<int> _weekDays;
	/// <summary>
	/// An empty list means the chapter is open all day on every open weekday.
	/// </summary>
	private List<EventQuestOpenTime> _usableTimes;

	private UIButton _eventButton;
	private UISprite _eventSprite;
	private UILabel _eventLabel;
	private GameObject _periodBoxObject;
	private UILabel _periodLabel;
	private GameObject _remainTimeBoxObject;
	private UILabel _remainTimeLabel;
	private GameObject _joinCountBoxObject;
	private UILabel _joinCountLabel;
	private UISprite _iconMultSprite;

	private int _playCount = 0;
	/// <summary>
	/// A PlayMax of 0 or less means there is no play limit.
	/// </summary>
	private int _playMax = 0;

	private string _strRemain;
	private string _strNext;

	/// <summary>
	/// Frame time added up since the last refresh in Update.
	/// </summary>
	private float _currTime;

	private GameObject _lockObject = null;
	/// <summary>
	/// Set only by EnableClick and DisableClick; OnClickButton ignores taps while it is false.
	/// </summary>
	private bool _allowClick = false;

	private void Start()
	{
	}
	
	private void OnEnable()
	{
		// Awake runs before the first OnEnable, so the widgets are cached; until data arrives, the
		// -1 chapter id makes this call do nothing.
		RefreshState();
	}

	private void Update()
	{
		_currTime += Time.deltaTime;
		
		// The refresh runs once a second of frame time has added up; the counter then resets to
		// zero, dropping any excess over one second.
		if(_currTime < 1f)
		{
			return;
		}
		
		RefreshState();
		
		_currTime = 0f;
	}
	
	private void Awake()
	{
		// Each widget is looked up by its child path only when it is not already set; a missing
		// child makes Find return null, and the GetComponent or gameObject access that follows
		// then throws.
		if (null == _eventButton)
		{
			_eventButton = transform.Find("ButtonImg").GetComponent<UIButton>();
		}
		if(null == _eventSprite)
		{
			_eventSprite = transform.Find("ButtonImg").GetComponent<UISprite>();
		}
		if(null == _eventLabel)
		{
			_eventLabel = transform.Find("Title").GetComponent<UILabel>();
		}
		if(null == _periodBoxObject)
		{
			_periodBoxObject = transform.Find("PeriodBox").gameObject;
		}
		if(null == _periodLabel)
		{
			_periodLabel = transform.Find("PeriodBox/Period").GetComponent<UILabel>();
		}
		if(null == _remainTimeBoxObject)
		{
			_remainTimeBoxObject = transform.Find("TimerBox").gameObject;
		}
		if(null == _remainTimeLabel)
		{
			_remainTimeLabel = transform.Find("TimerBox/Timer").GetComponent<UILabel>();
		}
		if(null == _joinCountBoxObject)
		{
			_joinCountBoxObject = transform.Find("JoinCountBox").gameObject;
		}
		if(null == _joinCountLabel)
		{
			_joinCountLabel = transform.Find("JoinCountBox/Count").GetComponent<UILabel>();
		}
		if(null == _iconMultSprite)
		{
			_iconMultSprite = transform.Find("IconMult").GetComponent<UISprite>();
		}
		if(null == _lockObject)
		{
			_lockObject = transform.Find("Lock").gameObject;
		}

		// Localization keys: the first labels the time left in an open stretch, the second the
		// wait until the next opening.
		_strRemain = "GameUI_Common_Time";
		_strNext = "GameUI_Common_NextTime";

		_chapterId = -1;
	}

	public void SetEventChapterData(JsonEventQuest eventQuestData)
	{
		_chapterId = eventQuestData.ChapterID;

		// A blank or whitespace-only Start means no lower bound (MinValue), and a blank End means
		// no upper bound (MaxValue); any other text goes through DateTime.Parse, which throws on
		// text it cannot read.
		_startTime = string.Empty != eventQuestData.Start.Trim() ? DateTime.Parse(eventQuestData.Start) : DateTime.MinValue;
		_endTime = string.Empty != eventQuestData.End.Trim() ? DateTime.Parse(eventQuestData.End) : DateTime.MaxValue;

		_weekDays = eventQuestData.WeekDays;

		_usableTimes = new List<EventQuestOpenTime>();

		// Entries whose Start and End strings are identical are skipped, so a zero-length window
		// never enters the list.
		for(int i = 0; i < eventQuestData.OpenCondition.Count; i++)
		{
			if(eventQuestData.OpenCondition[i].Start != eventQuestData.OpenCondition[i].End)
			{
				EventQuestOpenTime newEventQuestOpenTime = new EventQuestOpenTime();

				newEventQuestOpenTime.Start = DateTime.Parse(eventQuestData.OpenCondition[i].Start);
				newEventQuestOpenTime.End = DateTime.Parse(eventQuestData.OpenCondition[i].End);

				_usableTimes.Add(newEventQuestOpenTime);
			}
		}

		// The image and localized name come from the quest table, looked up by chapter id.
		QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetEventChapterData(_chapterId);

		_eventSprite.spriteName = chapterData.chapterImageSprite;
		_eventLabel.SetTextByLocalizedString(chapterData.chapterNameID);

		_playCount = eventQuestData.PlayCount;
		_playMax = eventQuestData.PlayMax;

		// The join count shows only when a limit exists; for example, PlayMax 5 with PlayCount 2
		// passes 3 and 5 to the label.
		_joinCountBoxObject.SetActive(eventQuestData.PlayMax > 0);

		bool isHaveEventNestQuest = chapterData.IsHaveQuestInfo(QuestType.EVENTNEST);

		_iconMultSprite.gameObject.SetActive(isHaveEventNestQuest);

		if (eventQuestData.PlayMax > 0)
		{
			_joinCountLabel.SetTextByLocalizedString("GameUI_Common_ClearCount", eventQuestData.PlayMax - eventQuestData.PlayCount, eventQuestData.PlayMax);
		}

		// The range is shown only when both ends are bounded, as month/day; for example, March 5
		// to April 2 gives "3/5 ～ 4/2".
		if (DateTime.MinValue < _startTime && DateTime.MaxValue > _endTime)
		{
			_periodLabel.text = string.Format("{0}/{1} ～ {2}/{3}", _startTime.Month, _startTime.Day, _endTime.Month, _endTime.Day);
		}
		else
		{
			_periodLabel.text = string.Empty;
		}

		// Clearing before adding keeps a single handler when data is assigned again; the handler
		// is bound by method name.
		_eventButton.onClick.Clear();
		_eventButton.onClick.Add(new EventDelegate(this, "OnClickButton"));

		// Renders the state at once instead of waiting up to a second for Update.
		RefreshState();
	}

	public void RefreshState()
	{
		if(-1 == _chapterId)
		{
			return;
		}

		DateTime serverTime = TimerManager.instance.GetServerTime();

		int day = (int)serverTime.DayOfWeek;
		// DayOfWeek counts Sunday as 0; this remap makes Monday 0 and Sunday 6 to index _weekDays,
		// so Sunday 0 becomes 6 and Wednesday 3 becomes 2.
		day = (0 == day) ? 6 : day - 1;

		// Three cases are tested: past the end, before the start, and strictly inside. A server
		// time exactly equal to either bound matches none of them, so the widgets keep their
		// previous state.
		if(serverTime.Ticks > _endTime.Ticks)
		{
			DisableClick();
			_remainTimeBoxObject.SetActive(false);
		}
		else if(serverTime.Ticks < _startTime.Ticks)
		{
			DisableClick();
			
			// The countdown to the period start is truncated to whole seconds.
			int remain = (int)((_startTime.Ticks - serverTime.Ticks) / TimeSpan.TicksPerSecond);
			
			SetRemainTimeText(remain, _strNext);
		}
		else if(serverTime.Ticks > _startTime.Ticks && serverTime.Ticks < _endTime.Ticks)
		{
			// isOk records that an open state or a reopening before the period end was found.
			// minimum starts at the period end and can drop to the end of the current open
			// stretch. next holds the ticks of the next opening, or 0 if there is none.
			bool isOk = false;
			bool isClickable;

			long minimum = _endTime.Ticks;
			long next = 0;

			if(0 < _usableTimes.Count)
			{
				if(1 == _weekDays[day])
				{
					EventQuestOpenTime currTime;

					// Takes the first window in list order whose start is at or before the
					// server's time of day and whose end is at or after it; both bounds are
					// inclusive to the second.
					currTime = _usableTimes.Find(
						x =>
						{
							return (x.Start.Hour < serverTime.Hour || (x.Start.Hour == serverTime.Hour && x.Start.Minute < serverTime.Minute) || (x.Start.Hour == serverTime.Hour && x.Start.Minute == serverTime.Minute && x.Start.Second <= serverTime.Second)) &&
								   (x.End.Hour > serverTime.Hour || (x.End.Hour == serverTime.Hour && x.End.Minute > serverTime.Minute) || (x.End.Hour == serverTime.Hour && x.End.Minute == serverTime.Minute && x.End.Second >= serverTime.Second));

						});
					if(null != currTime)
					{
						isOk = true;
						isClickable = true;

						// Builds today's date at 00:00:00, keeping the server time's sub-second
						// part, then adds the window's end time. For example, 14:25:10 in a
						// 12:00:00–15:00:00 window gives today 15:00:00, so 2h34m50s remain.
						DateTime totalEndTime = new DateTime(serverTime.Ticks);
						totalEndTime = totalEndTime.AddHours(-totalEndTime.Hour);
						totalEndTime = totalEndTime.AddMinutes(-totalEndTime.Minute);
						totalEndTime = totalEndTime.AddSeconds(-totalEndTime.Second);

						totalEndTime = totalEndTime.AddHours(currTime.End.Hour);
						totalEndTime = totalEndTime.AddMinutes(currTime.End.Minute);
						totalEndTime = totalEndTime.AddSeconds(currTime.End.Second);

						// The countdown runs to whichever comes first, the window end or the
						// period end.
						minimum = (minimum > totalEndTime.Ticks) ? totalEndTime.Ticks : minimum;
					}
					else
					{
						isClickable = false;

						// No window covers the current time, so this looks for one that starts
						// later today. The loop from index 1 then swaps in any later-today window
						// with an earlier start, leaving the soonest one.
						EventQuestOpenTime nextTime = _usableTimes.Find(
							x =>
							{
								return (x.Start.Hour > serverTime.Hour || (x.Start.Hour == serverTime.Hour && x.Start.Minute > serverTime.Minute) || (x.Start.Hour == serverTime.Hour && x.Start.Minute == serverTime.Minute && x.Start.Second >= serverTime.Second));
							});
						if(null != nextTime)
						{
							for(int i = 1; i < _usableTimes.Count; i++)
							{
								DateTime start = _usableTimes[i].Start;

								if((start.Hour > serverTime.Hour || (start.Hour == serverTime.Hour && start.Minute > serverTime.Minute) || (start.Hour == serverTime.Hour && start.Minute == serverTime.Minute && start.Second >= serverTime.Second)))
								{
									if(nextTime.Start.Ticks > start.Ticks)
									{
										nextTime = _usableTimes[i];
									}
								}
							}

							DateTime nextEndTime = new DateTime(serverTime.Ticks);
							nextEndTime = nextEndTime.AddHours(-nextEndTime.Hour);
							nextEndTime = nextEndTime.AddMinutes(-nextEndTime.Minute);
							nextEndTime = nextEndTime.AddSeconds(-nextEndTime.Second);
							
							nextEndTime = nextEndTime.AddHours(nextTime.Start.Hour);
							nextEndTime = nextEndTime.AddMinutes(nextTime.Start.Minute);
							nextEndTime = nextEndTime.AddSeconds(nextTime.Start.Second);

							// An opening at or after the period end is not offered; next stays 0
							// and the timer is hidden below.
							if(minimum > nextEndTime.Ticks)
							{
								isOk = true;
								next = nextEndTime.Ticks;
							}
						}
						else
						{
							DateTime nextEndTime = new DateTime(serverTime.Ticks);
							nextEndTime = nextEndTime.AddHours(-nextEndTime.Hour);
							nextEndTime = nextEndTime.AddMinutes(-nextEndTime.Minute);
							nextEndTime = nextEndTime.AddSeconds(-nextEndTime.Second);
							
							// The scan checks 1 to 7 days ahead; at i = 7 the index wraps to
							// today, so a chapter open only on this weekday reopens a week later.
							for(int i = 1; i < 8; i++)
							{
								if(1 == _weekDays[(day + i) % 7])
								{
									// i days are added, so the reopening is placed on the next
									// open weekday at the earliest window start.
									nextEndTime = nextEndTime.AddDays(i);

									// The earliest start among all windows sets the opening time
									// on that day.
									DateTime min = _usableTimes[0].Start;

									for(int j = 1; j < _usableTimes.Count; j++)
									{
										if(min > _usableTimes[j].Start)
										{
											min = _usableTimes[j].Start;
										}
									}

									nextEndTime = nextEndTime.AddHours(min.Hour);
									nextEndTime = nextEndTime.AddMinutes(min.Minute);
									nextEndTime = nextEndTime.AddSeconds(min.Second);

									if(minimum > nextEndTime.Ticks)
									{
										isOk = true;
										next = nextEndTime.Ticks;
									}

									break;
								}
							}
						}
					}
				}
				else
				{
					// Today is closed, so the same weekly lookahead finds the next open weekday
					// and its earliest window start.
					isClickable = false;

					DateTime nextEndTime = new DateTime(serverTime.Ticks);
					nextEndTime = nextEndTime.AddHours(-nextEndTime.Hour);
					nextEndTime = nextEndTime.AddMinutes(-nextEndTime.Minute);
					nextEndTime = nextEndTime.AddSeconds(-nextEndTime.Second);

					for(int i = 1; i < 8; i++)
					{
						if(1 == _weekDays[(day + i) % 7])
						{
							nextEndTime = nextEndTime.AddDays(i);

							DateTime min = _usableTimes[0].Start;

							for(int j = 1; j < _usableTimes.Count; j++)
							{
								if(min > _usableTimes[j].Start)
								{
									min = _usableTimes[j].Start;
								}
							}

							nextEndTime = nextEndTime.AddHours(min.Hour);
							nextEndTime = nextEndTime.AddMinutes(min.Minute);
							nextEndTime = nextEndTime.AddSeconds(min.Second);
							
							if(minimum > nextEndTime.Ticks)
							{
								isOk = true;
								next = nextEndTime.Ticks;
							}
							
							break;
						}
					}
				}
			}
			else
			{
				// With no time windows, an open weekday is open for the whole day.
				if(1 == _weekDays[day])
				{
					isOk = true;
					isClickable = true;

					// If every flag is 1, weekdays never close the chapter, so minimum stays at
					// the period end.
					if(0 < _weekDays.FindAll(x => 1 != x).Count)
					{
						DateTime totalEndTime = new DateTime(serverTime.Ticks);
						// Rounds up to the next midnight. For example, 14:25:10 plus 9 hours is
						// 23:25:10, plus 34 minutes is 23:59:10, and plus 50 seconds is 00:00:00
						// the next day.
						totalEndTime = totalEndTime.AddHours(24 - totalEndTime.Hour - 1);
						totalEndTime = totalEndTime.AddMinutes(60 - totalEndTime.Minute - 1);
						totalEndTime = totalEndTime.AddSeconds(60 - totalEndTime.Second);

						// Today is open and at least one flag is not 1, so a closed day always
						// ends the loop. For example, with Monday and Tuesday open and Wednesday
						// closed, a Monday run ends at Wednesday 00:00.
						for (int i = 1; i < 8; i++)
						{
							// This adds a day for each consecutive open weekday after today. The
							// first closed weekday ends the run.
							if(1 == _weekDays[(day + i) % 7])
							{
								totalEndTime = totalEndTime.AddDays(1);
							}
							else
							{
								break;
							}
						}

						minimum = (minimum > totalEndTime.Ticks) ? totalEndTime.Ticks : minimum;
					}
				}
				else
				{
					isClickable = false;

					// With no windows and today closed, the next opening is midnight of the next
					// open weekday.
					DateTime nextEndTime = new DateTime(serverTime.Ticks);
					nextEndTime = nextEndTime.AddHours(-nextEndTime.Hour);
					nextEndTime = nextEndTime.AddMinutes(-nextEndTime.Minute);
					nextEndTime = nextEndTime.AddSeconds(-nextEndTime.Second);

					for(int i = 1; i < 8; i++)
					{
						if(1 == _weekDays[(day + i) % 7])
						{
							nextEndTime = nextEndTime.AddDays(i);

							if(minimum > nextEndTime.Ticks)
							{
								isOk = true;
								next = nextEndTime.Ticks;
							}
							
							break;
						}
					}
				}
			}

			if(isOk)
			{
				if(isClickable)
				{
					EnableClick();

					// The time left runs to minimum, labeled with the remaining-time key.
					int remain = (int)((minimum - serverTime.Ticks) / TimeSpan.TicksPerSecond);

					SetRemainTimeText(remain, _strRemain);
				}
				else
				{
					DisableClick();

					// A next of 0 means the next opening would fall at or after the period end, so
					// no countdown is shown.
					if(0 != next)
					{
						int remain = (int)((next - serverTime.Ticks) / TimeSpan.TicksPerSecond);

						SetRemainTimeText(remain, _strNext);
					}
					else
					{
						_remainTimeBoxObject.SetActive(false);
					}
				}

				// A reached play limit locks the button even after EnableClick above; the
				// countdown text already set stays visible.
				if(0 < _playMax && _playCount >= _playMax)
				{
					DisableClick();
					return;
				}
			}
			else
			{
				// No opening was found before the period end, so the button stays locked with no
				// timer.
				DisableClick();
				_remainTimeBoxObject.SetActive(false);
				return;
			}
		}
	}

	/// <summary>
	/// Formats seconds as hours:minutes:seconds without wrapping hours at 24. For example, 3725
	/// gives 5 s and 62 min, then 1 h and 2 min, shown as "01:02:05"; 90000 gives "25:00:00". The
	/// timer hides unless both period bounds are set.
	/// </summary>
	private void SetRemainTimeText(int remainSeconds, string text)
	{
		if (DateTime.MinValue < _startTime && DateTime.MaxValue > _endTime)
		{
			int totalSeconds = remainSeconds;

			int seconds = totalSeconds % 60;

			totalSeconds /= 60;

			int minutes = totalSeconds / 60;
			totalSeconds = totalSeconds % 60;

			int hour = minutes;
			minutes = totalSeconds % 60;

			string strTime = string.Format("{0:00}:{1:00}:{2:00}", hour, minutes, seconds);

			_remainTimeBoxObject.SetActive(true);
			_remainTimeLabel.SetTextByLocalizedString(text, strTime);
		}
		else
		{
			_remainTimeBoxObject.SetActive(false);
		}
	}

	/// <summary>
	/// The lock overlay is hidden whenever clicks are allowed and shown whenever they are not.
	/// </summary>
	private void EnableClick()
	{
		_allowClick = true;
		_lockObject.SetActive(false);
	}

	private void DisableClick()
	{
		_allowClick = false;
		_lockObject.SetActive(true);
	}

	private void OnClickButton()
	{
		if(!_allowClick)
		{
			return;
		}

		// The date range is checked again at tap time because the state refreshes only about once
		// a second. Inside the range, the chapter id passes to the window through a static field
		// before the push; otherwise a one-button popup with localized text appears.
		long serverTime = TimerManager.instance.GetServerTime().Ticks;
		
		if(serverTime > _startTime.Ticks && serverTime < _endTime.Ticks)
		{
			WindowEventQuest.selectedChapterId = _chapterId;
			WindowManager.instance.PushWindow<WindowEventQuest>();
		}
		else
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_NestNotAvailable"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
		}
	}
}
