/*
 * AI state values; None is 0, so an unset field reads None.
 */
namespace Ai
{
	public enum AiState
	{
		None,
		Running,
		Success,
		Failure,
		Interrupt,
		Transition,
		SelectTarget,
		BeHit
	}
}
