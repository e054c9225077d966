/// <summary>
/// Character creation: the row of face choices.
/// </summary>
public class HeadType : CustomizeChoiceRow
{
    protected override CustomizingType customizingType
    {
        get { return CustomizingType.EyesForm; }
    }
}
