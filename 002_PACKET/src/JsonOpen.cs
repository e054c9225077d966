/*
 * Open-window shapes. A weekly quest pairs a chapter with a time span, weekdays, an unlock
 * condition and an opened span.
 */
#region using

using System.Collections.Generic;

#endregion

public class JsonWeeklyQuest
{
    public string ChapterId;
    public string Start;
    public string End;
    public List<int> WeekDays;
    public JsonOpenCondition OpenCondition;
    public JsonOpened Opened;
}

public class JsonOpenCondition
{
    public string Type;
    public int Count;
}

public class JsonOpened
{
    public string Start;
    public string End;
}
