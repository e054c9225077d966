/*
 * Disable choices; DisableAfterForward takes 1, following DoNotDisable's 0.
 */
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward
	}
}
