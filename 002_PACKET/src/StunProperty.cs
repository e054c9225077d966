/// <summary>
/// Battle settings of stuns, held by GameManager.
/// </summary>
public class StunProperty
{
}
