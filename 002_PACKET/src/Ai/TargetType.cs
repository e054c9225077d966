/*
 * Target choices for AI, from None at 0 through Summoner at 7.
 */
namespace Ai
{
	public enum TargetType
	{
		None,
		Enemy,
		Ally,
		Player,
		Me,
		TargetSelect,
		BeHit,
		Summoner
	}
}
