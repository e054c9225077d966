/// <summary>
/// Slots of UICommonParam's int parameters.
/// </summary>
public enum UICommonParamKey
{
    AchievementID = 0,
}
