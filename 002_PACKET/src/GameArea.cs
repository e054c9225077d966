using UnityEngine;

/// <summary>
/// A marked place of a stage (spawn point, zone gate, clear camera, NPC, ...): its id, what it
/// triggers and, for gates, whether the gate is open.
/// </summary>
public class GameArea : MonoBehaviour
{
    public enum GateState
    {
        CLOSE = 0,
        OPEN = 1
    }

    public int ID;
    public TriggerType TriggerType = TriggerType.NONE;
    public GateState gateState = GateState.OPEN;
}
