using UnityEngine;

/// <summary>
/// A projectile fired at frame from transformName (or the actor) with a random offset between
/// fireOffsetStart and fireOffsetEnd; speeds in units per second, times in seconds, hitInterval in
/// frames. Int fields are 0/1 flags except the counts and ids.
/// </summary>
public class ActorProjectile : ActorHitInfo
{
    public string name = string.Empty;
    public string transformName = string.Empty;
    public int savedChargingElemental;

    public Vector3 fireOffsetStart;
    public Vector3 fireOffsetEnd;
    public Vector3 fireAngle;
    public int ignoreOffsetInLockOn;

    public float bulletSpeed = 10f;
    public float bulletAccelation;
    public float bulletEndSpeed;
    public float bulletLifeTime = 2f;
    public float bulletDelayTime;
    public int bulletDelayId;
    public float gravity;
    public int lookAtForward;

    public int useRotateY;
    public float rotateSpeed;
    public float rotateAccelation;
    public float rotateEndSpeed;
    public float rotateStartTime;
    public float rotateEndTime;

    public int homing;
    public float homingStartValue;
    public float homingAccumValue;
    public int stalking;
    public TargetSelectType targetSelectType = TargetSelectType.None;
    public float targetSelectParameter;

    public int hitCount;
    public int hitInterval;
    public int damageDivide;
    // Share of the damage each divided shot deals.
    public float damageDivideRatio = 1f;
    public int damageByLifeTime;
    public float damageByLifeTimeStartValue = 1f;
    public float damageByLifeTimeEndValue = 1f;
    public int damageByHitCount;
    public float damageByHitCountStartValue = 1f;
    public float damageByHitCountEndValue = 1f;
    public int pierceAddDamage;
    public float pierceAddDamageValue;
    public float pierceAddDamageMaxValue;

    public int chainCount;
    public float chainDistance;

    public int explosion;
    public int explosionByLifeTime;
    public string explosionEffectName = string.Empty;
    public int explosionLocalAxis;
    public float explosionRadius = 2f;
    public float explosionDamageWeight = 1f;
    public int explosionCopyStatusEffectList;
}
