/// <summary>
/// Value columns of a skill effect (EffectValue1, EffectValue2).
/// </summary>
public enum AniEffectParam
{
	Value1 = 0,
	Value2,
	Count
}
