/// <summary>
/// Team index used with Valtevik.TeamManager (same values as Valtevik.Team's ids): the player's
/// side, the monsters (or the PVP opponent) and the ghosts.
/// </summary>
public enum TeamID
{
    NONE = 0,
    ALLY = 1,
    ENEMY = 2,
    GHOST = 3
}
