using System;

/// <summary>
/// Changes a stat while it lasts. Parameters: stat name (an IntStatType or FloatStatType name),
/// value, and 1 when the value is a rate (0.1 = +10%) instead of a flat amount.
/// </summary>
public class ET_ModifyStat : EffectTypeBase
{
    public void Collect(string statName, ref float flat, ref float percent)
    {
        if (string.Equals(GetStringParam(0), statName, StringComparison.OrdinalIgnoreCase) == false)
            return;

        if (GetBoolParam(2))
            percent += GetFloatParam(1);
        else
            flat += GetFloatParam(1);
    }
}
