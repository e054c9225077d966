
/// <summary>
/// A condition of a trust option: what is checked and how it compares.
/// </summary>
public class ConditionData
{
    public int conditionId;
    public eConditionType conditionType;
    public eComparisonType comparisonType;
    public float parameter;
    public string parameterString;
}
