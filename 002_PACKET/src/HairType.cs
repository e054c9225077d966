/// <summary>
/// Character creation: the row of hair choices.
/// </summary>
public class HairType : CustomizeChoiceRow
{
}
