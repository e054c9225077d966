/// <summary>
/// Character creation: the row of hair choices.
/// </summary>
public class HairType : CustomizeChoiceRow
{
    protected override CustomizingType customizingType
    {
        get { return CustomizingType.HairStyle; }
    }
}
