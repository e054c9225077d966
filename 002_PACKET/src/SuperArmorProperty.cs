/// <summary>
/// Battle settings of super armor, held by GameManager.
/// </summary>
public class SuperArmorProperty
{
}
