/// <summary>
/// Lock-on settings: the farthest a target may be (units).
/// </summary>
public static class LockOnProperty
{
    public static float lockOnLimitDistance = 15f;
}
