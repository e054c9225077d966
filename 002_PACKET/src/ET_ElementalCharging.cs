/// <summary>
/// A charge of the actor's element: a released hold plays the action in parameter 0 (an
/// ActionKind name). The element at the time of charging is kept for the projectiles.
/// </summary>
public class ET_ElementalCharging : EffectTypeBase
{
    public override void OnApply()
    {
        if (owner != null && actor != null)
            owner.SaveChargingElementalType(actor.GetElementalType());
    }

    /// <summary>
    /// The release action of the newest charge; IDLE with no charge.
    /// </summary>
    public static ActionKind GetChargingReleaseAction(Actor actor)
    {
        var list = FindAll<ET_ElementalCharging>(actor);
        if (list.Count == 0)
            return ActionKind.IDLE;

        string name = list[list.Count - 1].GetStringParam(0);
        try
        {
            return (ActionKind)System.Enum.Parse(typeof(ActionKind), name, true);
        }
        catch (System.ArgumentException)
        {
            return ActionKind.IDLE;
        }
    }
}
