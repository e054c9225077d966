/// <summary>
/// What a summon creates: an actor (a monster) or an area actor.
/// </summary>
public enum AreaType
{
    ACTOR = 0,
    AREA = 1
}
