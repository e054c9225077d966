/// <summary>
/// An integer accessory stat (stat index, value) of a nest party member.
/// </summary>
public class NestAccIntData
{
    public int ID;
    public int Value;
}
