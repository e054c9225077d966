/// <summary>
/// Character creation: the row of eye colour choices.
/// </summary>
public class EyesColor : CustomizeChoiceRow
{
    protected override CustomizingType customizingType
    {
        get { return CustomizingType.EyesColor; }
    }
}
