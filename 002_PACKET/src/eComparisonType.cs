/// <summary>
/// Six comparison operators, from lessThan at 0 to notEqual at 5.
/// </summary>
public enum eComparisonType
{
	lessThan,
	greaterThan,
	lessThanOrEqual,
	greaterThanOrEqual,
	equal,
	notEqual
}
