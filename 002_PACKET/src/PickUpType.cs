/// <summary>
/// Pick-up kinds with lowercase names: none at 0, then pickup and premium.
/// </summary>
public enum PickUpType
{
	none,
	pickup,
	premium
}
