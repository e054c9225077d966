/*
 * Decides whether an event buff is active at a given moment. It checks three things in order: the
 * buff's overall start–end date range, a per-weekday on/off flag, and, if the buff defines any,
 * daily time-of-day windows taken from its open conditions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventQuestOpenTime
{
    public DateTime Start;
    public DateTime End;

    public static bool IsEventBuffOpen(DateTime now, JsonEventBuff eventBuff)
    {
        DateTime start = DateTime.Parse(eventBuff.Start);
        DateTime end = DateTime.Parse(eventBuff.End);
        List<int> weekDays = eventBuff.WeekDays;
        // Only conditions whose start and end strings differ become time windows. If every
        // condition has equal start and end, the list stays empty and the buff is gated by weekday
        // alone.
        List<EventQuestOpenTime> haveTimequest = new List<EventQuestOpenTime>();
        for (int i = 0; i < eventBuff.OpenCondition.Count; i++)
        {
            if (eventBuff.OpenCondition[i].Start != eventBuff.OpenCondition[i].End)
            {
                EventQuestOpenTime timequest = new EventQuestOpenTime();
                timequest.Start = DateTime.Parse(eventBuff.OpenCondition[i].Start);
                timequest.End = DateTime.Parse(eventBuff.OpenCondition[i].End);
                haveTimequest.Add(timequest);
            }
        }

        // Converts DayOfWeek to a Monday-first index: Sunday (0) becomes 6 and Monday (1) becomes
        // 0. weekDays therefore needs seven entries.
        int today = ((int)now.DayOfWeek == 0) ? 6 : (int)now.DayOfWeek - 1;

        // Both bounds are exclusive, so at exactly the start or end instant the buff counts as
        // closed.
        if (now.Ticks > start.Ticks && now.Ticks < end.Ticks)
        {
            if (0 < haveTimequest.Count)
            {
                if (weekDays[today] == 1)
                {
                    // Only the hour, minute and second of each window are compared, with both ends
                    // inclusive to the second. For a 09:00:00–18:30:00 window, 18:30:00 matches
                    // and 18:30:01 does not.
                    EventQuestOpenTime timequestOpen = haveTimequest.Find(x => (x.Start.Hour < now.Hour || (x.Start.Hour == now.Hour && x.Start.Minute < now.Minute) || (x.Start.Hour == now.Hour && x.Start.Minute == now.Minute && x.Start.Second <= now.Second)) && (x.End.Hour > now.Hour || (x.End.Hour == now.Hour && x.End.Minute > now.Minute) || (x.End.Hour == now.Hour && x.End.Minute == now.Minute && x.End.Second >= now.Second)));
                    if (timequestOpen != null)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            else
            {
                if (weekDays[today] == 1)
                    return true;
                else
                    return false;
            }
        }
        else
            return false;
    }
}
