/*
 * Interaction kinds, from None at 0 through IgnoreHitParts at 4.
 */
namespace Ai
{
	public enum InteractionType
	{
		None,
		TriggerCustomEvent,
		IgnoreMapCollider,
		HideMob,
		IgnoreHitParts
	}
}
