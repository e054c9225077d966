/// <summary>
/// Damage kind of a class.
/// </summary>
public enum AttackAttrType
{
	PHYSICAL = 0,
	MAGICAL
}
