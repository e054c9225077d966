/// <summary>
/// A float accessory stat (stat index, value) of a nest party member.
/// </summary>
public class NestAccFloatData
{
    public int ID;
    public float Value;
}
