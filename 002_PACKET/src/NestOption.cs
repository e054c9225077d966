/// <summary>
/// One option (id and value) of an equipment or avatar of a nest party member.
/// </summary>
public class NestOption
{
    public int optionID;
    public float optionValue;
}
