using System.Collections.Generic;

/// <summary>
/// Highest stat values met during a mission (for relative gauges); reset when a mission starts.
/// </summary>
public static class jActorStat
{
    private static readonly Dictionary<IntStatType, int> _maxIntStat = new Dictionary<IntStatType, int>();

    public static void InitActorMaxStat()
    {
        _maxIntStat.Clear();
    }
}
