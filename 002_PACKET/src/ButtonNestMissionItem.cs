/*
 * Drives one nest button: it shows the nest's image, name, date range and a countdown, and it
 * switches between open, locked and coming-soon states from the server clock. Awake caches the
 * child widgets and sets the id to -1 so that refreshes do nothing until SetNestInfo loads the
 * schedule (date range, Monday-first weekday flags and optional daily windows). RefreshState runs
 * on enable, about once a second from Update and after SetNestInfo; it sets the click flag and
 * toggles the Lock and CommingSoon objects itself. OnClickButton checks the date range again
 * before it opens the nest-quest window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ButtonNestMissionItem : MonoBehaviour
{
	// Private
	private class NestOpenTime
	{
		public DateTime Start;
		public DateTime End;
	}

	/// <summary>
	/// Holds the nest id; -1 means unset and makes RefreshState return at once.
	/// </summary>
	private int _chapterId;
	private DateTime _startTime;
	private DateTime _endTime;
	/// <summary>
	/// Flags indexed Monday = 0 through Sunday = 6; 1 marks an open day. At least seven entries are
	/// read.
	/// </summary>
	private List<int> _weekDays;
	/// <summary>
	/// An empty list means the nest is open all day on open weekdays.
	/// </summary>
	private List<NestOpenTime> _usableTimes;
	
	private UIButton _eventButton;
	private UISprite _background;
	private UILabel _periodLabel;
	private UILabel _labelNestName;
	private GameObject _remainTimeBoxObject;
	private UILabel _remainTimeLabel;

	private GameObject _lockObject = null;
	private GameObject _commingSoonObject = null;

	private string _strRemain;
	private string _strNext;

	/// <summary>
	/// Frame time added up since the last refresh.
	/// </summary>
	private float _currTime;
	
	/// <summary>
	/// Changed only through EnableClick and DisableClick; OnClickButton ignores taps while it is
	/// false.
	/// </summary>
	private bool _allowClick = false;

	private void OnEnable()
	{
		RefreshState();
	}

	private void Update()
	{
		// Refreshes after one second of frame time, then resets the counter to zero.
		_currTime += Time.deltaTime;
		
		if(_currTime < 1f)
		{
			return;
		}
		
		RefreshState();
		
		_currTime = 0f;
	}

	private void Awake()
	{
		// Widgets are found by child path when not already set; a missing child makes the access
		// after Find throw.
		if (null == _eventButton)
		{
			_eventButton = transform.Find("ButtonImg").GetComponent<UIButton>();
		}
		if(null == _background)
		{
			_background = transform.Find("ButtonImg").GetComponent<UISprite>();
		}
		if(null == _periodLabel)
		{
			_periodLabel = transform.Find("PeriodBox/period").GetComponent<UILabel>();
		}
		if(null == _remainTimeBoxObject)
		{
			_remainTimeBoxObject = transform.Find("TimerBox").gameObject;
		}
		if(null == _remainTimeLabel)
		{
			_remainTimeLabel = transform.Find("TimerBox/Timer").GetComponent<UILabel>();
		}
		if(null == _labelNestName)
		{
			_labelNestName = transform.Find("NestName").GetComponent<UILabel>();
		}
		if(null == _lockObject)
		{
			_lockObject = transform.Find("Lock").gameObject;
		}
		if(null == _commingSoonObject)
		{
			_commingSoonObject = transform.Find("CommingSoon").gameObject;
		}
		
		// Localization keys for the time left in an open stretch and for the wait until the next
		// opening.
		_strRemain = "GameUI_Common_Time";
		_strNext = "GameUI_Common_NextTime";

		_chapterId = -1;
	}

	public void SetNestInfo(JsonNestQuest jsonNest)
	{
		_chapterId = jsonNest.NestID;
		
		// A blank Start or End leaves that side unbounded (MinValue or MaxValue); other text must
		// parse as a DateTime.
		_startTime = string.Empty != jsonNest.Start.Trim() ? DateTime.Parse(jsonNest.Start) : DateTime.MinValue;
		_endTime = string.Empty != jsonNest.End.Trim() ? DateTime.Parse(jsonNest.End) : DateTime.MaxValue;
		
		_weekDays = jsonNest.WeekDays;
		
		_usableTimes = new List<NestOpenTime>();
		
		for(int i = 0; i < jsonNest.OpenCondition.Count; i++)
		{
			// A window whose Start and End strings match is skipped.
			if(jsonNest.OpenCondition[i].Start != jsonNest.OpenCondition[i].End)
			{
				NestOpenTime newEventQuestOpenTime = new NestOpenTime();
				
				newEventQuestOpenTime.Start = DateTime.Parse(jsonNest.OpenCondition[i].Start);
				newEventQuestOpenTime.End = DateTime.Parse(jsonNest.OpenCondition[i].End);
				
				_usableTimes.Add(newEventQuestOpenTime);
			}
		}

		QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(jsonNest.NestID);
		
		_background.spriteName = chapterData.chapterImageSprite;
		_labelNestName.SetTextByLocalizedString(chapterData.chapterNameID);
		
		// Month/day range shown only when both ends are bounded; for example, March 5 to April 2
		// gives "3/5 ～ 4/2".
		if (DateTime.MinValue < _startTime && DateTime.MaxValue > _endTime)
		{
			_periodLabel.text = string.Format("{0}/{1} ～ {2}/{3}", _startTime.Month, _startTime.Day, _endTime.Month, _endTime.Day);
		}
		else
		{
			_periodLabel.text = string.Empty;
		}
		
		// Clearing first keeps a single name-bound handler across repeated SetNestInfo calls.
		_eventButton.onClick.Clear();
		_eventButton.onClick.Add(new EventDelegate(this, "OnClickButton"));
		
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
		// Remaps DayOfWeek (Sunday 0) to Monday-first indexing: Sunday 0 becomes 6 and Tuesday 2
		// becomes 1.
		day = (0 == day) ? 6 : day - 1;
		
		// A server time equal to either period bound matches no branch and leaves the widgets
		// unchanged.
		if(serverTime.Ticks > _endTime.Ticks)
		{
			// After the end the nest shows Lock, while before the start it shows CommingSoon
			// instead.
			DisableClick();
			
			_lockObject.SetActive(true);
			_commingSoonObject.SetActive(false);
			
			_remainTimeBoxObject.SetActive(false);
		}
		else if(serverTime.Ticks < _startTime.Ticks)
		{
			DisableClick();
			
			_lockObject.SetActive(false);
			_commingSoonObject.SetActive(true);
			
			// Whole seconds until the period start.
			int remain = (int)((_startTime.Ticks - serverTime.Ticks) / TimeSpan.TicksPerSecond);
			
			SetRemainTimeText(remain, _strNext);
		}
		else if(serverTime.Ticks > _startTime.Ticks && serverTime.Ticks < _endTime.Ticks)
		{
			bool isOk = false;
			bool isClickable;
			
			// minimum can drop from the period end to the end of the current stretch; next stays 0
			// unless an opening before the period end is found.
			long minimum = _endTime.Ticks;
			long next = 0;
			
			if(0 < _usableTimes.Count)
			{
				if(1 == _weekDays[day])
				{
					NestOpenTime currTime;
					
					// The first window in list order that contains the current time of day,
					// inclusive at both ends.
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
						
						// Midnight today plus the window's end time; for example, 09:10:00 in a
						// 08:00:00–12:00:00 window gives 12:00:00, so 2h50m remain.
						DateTime totalEndTime = new DateTime(serverTime.Ticks);
						totalEndTime = totalEndTime.AddHours(-totalEndTime.Hour);
						totalEndTime = totalEndTime.AddMinutes(-totalEndTime.Minute);
						totalEndTime = totalEndTime.AddSeconds(-totalEndTime.Second);
						
						totalEndTime = totalEndTime.AddHours(currTime.End.Hour);
						totalEndTime = totalEndTime.AddMinutes(currTime.End.Minute);
						totalEndTime = totalEndTime.AddSeconds(currTime.End.Second);
						
						minimum = (minimum > totalEndTime.Ticks) ? totalEndTime.Ticks : minimum;
					}
					else
					{
						isClickable = false;
						
						// Picks the soonest window starting later today: Find gives a first
						// candidate and the loop replaces it with any earlier-starting one.
						NestOpenTime nextTime = _usableTimes.Find(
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
							
							// Only an opening before the period end becomes the countdown target.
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
							
							// Looks 1 to 7 days ahead; i = 7 wraps to today, so a nest open on
							// just this weekday reopens a week later.
							for(int i = 1; i < 8; i++)
							{
								if(1 == _weekDays[(day + i) % 7])
								{
									// The reopening is placed as many days ahead as the scan
									// reached.
									nextEndTime = nextEndTime.AddDays(i);
									
									// The earliest window start of all windows is the reopening
									// time.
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
					// Today is closed, so it reopens on the next open weekday at its earliest
					// window start.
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
				if(1 == _weekDays[day])
				{
					isOk = true;
					isClickable = true;
					
					// If no flag differs from 1, only the period end limits the countdown.
					if(0 < _weekDays.FindAll(x => 1 != x).Count)
					{
						DateTime totalEndTime = new DateTime(serverTime.Ticks);
						// Moves to the next midnight: 14:25:10 plus 9 hours, 34 minutes and 50
						// seconds gives 00:00:00 the next day.
						totalEndTime = totalEndTime.AddHours(24 - totalEndTime.Hour - 1);
						totalEndTime = totalEndTime.AddMinutes(60 - totalEndTime.Minute - 1);
						totalEndTime = totalEndTime.AddSeconds(60 - totalEndTime.Second);
						
						for (int i = 1; i < 8; i++)
						{
							// Each open weekday directly after today adds a day, up to the
							// first closed one.
							if(1 == _weekDays[(day + i) % 7])
							{
								totalEndTime = totalEndTime.AddDays(1);
							}
							else
							{
								break;
							}
						}
						
						// The countdown ends at the earlier of this run's end and the period end.
						minimum = (minimum > totalEndTime.Ticks) ? totalEndTime.Ticks : minimum;
					}
				}
				else
				{
					isClickable = false;
					
					// Closed today with no windows: the next opening is midnight of the next open
					// weekday.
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
					// Open now: both overlays are hidden and the countdown runs to minimum.
					EnableClick();
					
					_lockObject.SetActive(false);
					_commingSoonObject.SetActive(false);
					
					int remain = (int)((minimum - serverTime.Ticks) / TimeSpan.TicksPerSecond);
					
					SetRemainTimeText(remain, _strRemain);
				}
				else
				{
					DisableClick();
					
					_lockObject.SetActive(true);
					_commingSoonObject.SetActive(false);
					
					// A next of 0 means no reopening before the period end, so the timer hides.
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
			}
			else
			{
				// No opening before the period end: the button stays locked with no timer.
				DisableClick();
				
				_remainTimeBoxObject.SetActive(false);

				_lockObject.SetActive(true);
				_commingSoonObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Formats seconds as hours:minutes:seconds with hours unwrapped; 3725 shows "01:02:05". Hidden
	/// unless both period bounds exist.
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
	/// Only the flag changes here; RefreshState sets the Lock and CommingSoon visibility itself.
	/// </summary>
	private void EnableClick()
	{
		_allowClick = true;
	}
	
	private void DisableClick()
	{
		_allowClick = false;
	}

	public void OnClickButton()
	{
		if(!_allowClick)
		{
			return;
		}
		
		// The range is checked again because the flag can be up to a second old. Inside it, the id
		// is handed over through a static field before the push; outside it, a one-button popup
		// shows.
		long serverTime = TimerManager.instance.GetServerTime().Ticks;
		
		if(serverTime > _startTime.Ticks && serverTime < _endTime.Ticks)
		{
			WindowNestQuest.selectedChapterId = _chapterId;
			WindowManager.instance.PushWindow<WindowNestQuest>();
		}
		else
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_NestNotAvailable"), TableManager.instance.GetStringData("GameUI_Common_Yes"), null);
		}
	}
}
