using System.Collections.Generic;

/// <summary>
/// Display data of an achievement group.
/// </summary>
public class AchievementIconInfo
{
    public AchievementGroupType achievementGroupType;
    public ContentsTraceType contentsType;
    public int groupId;
    public string achievementNameId;
    public string achievementDescId;
    public string iconName;
    public string termsFooterDescId;
}
