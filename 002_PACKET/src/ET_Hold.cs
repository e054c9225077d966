/// <summary>
/// Hold: the actor cannot move.
/// </summary>
public class ET_Hold : EffectTypeBase
{
    /// <summary>
    /// False for a null actor or one without status effects, since Find then returns null.
    /// </summary>
    public static bool IsEnable(Actor actor)
    {
        return Find<ET_Hold>(actor) != null;
    }

    public override void OnApply()
    {
        // Zeroing the move direction stops any movement already underway when the hold is applied.
        if (actor != null && actor.actorController != null)
            actor.actorController.SetMoveDirection(UnityEngine.Vector3.zero);
    }
}
