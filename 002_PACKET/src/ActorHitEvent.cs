/// <summary>
/// While active, a hit applies stringData1 to the hit actor and stringData2 to the attacker.
/// </summary>
public class ActorHitEvent : ActorFrameEvent
{
    public string stringData1 = string.Empty;
    public string stringData2 = string.Empty;
}
