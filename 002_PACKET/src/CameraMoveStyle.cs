/// <summary>
/// How the battle camera follows: from above the fight, looking at the lock-on target, or from a
/// fixed position.
/// </summary>
public enum CameraMoveStyle
{
    Overview = 0,
    LookAt = 1,
    Position = 2
}
