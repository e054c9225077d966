/// <summary>
/// Character creation: the row of hair colour choices.
/// </summary>
public class HairColor : CustomizeChoiceRow
{
    protected override CustomizingType customizingType
    {
        get { return CustomizingType.HairColor; }
    }
}
