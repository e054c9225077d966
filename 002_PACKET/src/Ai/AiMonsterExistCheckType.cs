/*
 * Ways a monster-existence check compares, from None at 0 through Last at 3.
 */
namespace Ai
{
	public enum AiMonsterExistCheckType
	{
		None,
		HpRate,
		Count,
		Last
	}
}
