/*
 * Holds one running attack cooldown: its attack data, group and remaining seconds.
 */
using Ai;

public class AICool
{
    public AttackAiData attackData;
    public int coolTimeGroup;
    public float coolTime;

    public AICool()
    {
        attackData = null;
        coolTimeGroup = 0;
        coolTime = 0f;
    }
}
