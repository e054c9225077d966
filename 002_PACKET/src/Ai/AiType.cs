/*
 * AI kinds: Basic is 0 and the default, Attack is 1.
 */
namespace Ai
{
	public enum AiType
	{
		Basic,
		Attack
	}
}
