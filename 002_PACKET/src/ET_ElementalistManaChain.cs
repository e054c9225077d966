/// <summary>
/// Casting the same element several times in a row applies a status effect. Parameters: chain
/// length (default 3), status effect id applied at the end of the chain.
/// </summary>
public class ET_ElementalistManaChain : EffectTypeBase
{
    private ElementalType _lastElemental;
    private int _chainCount;

    public static void CheckElemental(Actor actor, ElementalType elementalType)
    {
        var list = FindAll<ET_ElementalistManaChain>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            ET_ElementalistManaChain chain = list[i];
            if (chain._chainCount > 0 && chain._lastElemental == elementalType)
                chain._chainCount++;
            else
                chain._chainCount = 1;
            chain._lastElemental = elementalType;

            if (chain._chainCount >= chain.GetIntParam(0, 3))
            {
                chain._chainCount = 0;
                actor.ApplyStatusEffect(chain.GetStringParam(1), actor);
            }
        }
    }
}
