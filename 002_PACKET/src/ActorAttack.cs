using System.Collections.Generic;

/// <summary>
/// A melee hit check: targets within nearDistance..farDistance, angleRange degrees around the
/// facing and heightMin..heightMax are hit once per attack (ATTACK_RANGE every hitInerval frames).
/// </summary>
public class ActorAttack : ActorHitInfo
{
    public float nearDistance;
    public float farDistance = 2f;
    public float angleRange = 120f;
    public float offsetForward;
    public float offsetRight;
    public float heightMin = -1f;
    public float heightMax = 3f;

    public int hitInerval;
    public int maxHitCount;
    // ATTACK_GRAVITY: pull speed towards the attacker (negative pushes away).
    public float gravityPower = 3f;

    public List<ActorCombineAttack> combineAttackData = new List<ActorCombineAttack>();
}
