/*
 * Status effect check kinds; Last is fixed at 3, so no member has the value 2.
 */
namespace Ai
{
	public enum AiStatusEffectCheckType
	{
		Count,
		HpRate,
		Last = 3
	}
}
