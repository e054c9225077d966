/*
 * Static battle rules over the actor list of the current game mode's team manager. The team checks
 * (first CheckTeamType, then the status effects) feed the target tests. The search methods filter
 * that list and choose by distance, a front score or the side angle, writing the lock-on bone
 * through a ref. Attack, Gravity, AttackProjectile and ProjectileBossParts test areas and pass
 * each hit to ApplyHit, which works out the damage, updates HP, stun, effects and status effects,
 * and then plays a reaction, a hero's death or a monster's launch.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle rules shared by actors, projectiles and AI: who may hit whom, finding targets, hit
/// areas, and working out and applying the damage of a hit.
/// </summary>
public static class BattleUtility
{
    // Widest angle (degrees either side) a forward search accepts.
    private const float FIND_TARGET_HALF_ANGLE = 90f;
    /// <summary>
    /// The base multiplier for a critical hit, before the attacker's added critical damage rate is
    /// counted.
    /// </summary>
    private const float CRITICAL_DAMAGE_RATE = 1.5f;
    /// <summary>
    /// The height passed to JumpSpeed when a killed monster is thrown up.
    /// </summary>
    private const float DEATH_LAUNCH_HEIGHT = 1.5f;

    private static List<Actor> AllActors()
    {
        // When any link to the team manager is missing, a new empty list is returned so callers
        // can loop without null checks. Otherwise the team manager's list is returned directly.
        if (GameManager.instance == null || GameManager.instance.currentGameModeController == null ||
            GameManager.instance.currentGameModeController.teamManager == null)
            return new List<Actor>();
        return GameManager.instance.currentGameModeController.teamManager.allActorList;
    }

    #region Teams

    public static bool CheckTeamType(Actor target, TeamCheckType teamCheckType, int teamId)
    {
        if (target == null)
            return false;

        switch (teamCheckType)
        {
            case TeamCheckType.OtherTeam:
                return target.teamId != teamId;
            case TeamCheckType.SameTeam:
                return target.teamId == teamId;
        }
        // Any other check type accepts every non-null target.
        return true;
    }

    /// <summary>
    /// Like CheckTeamType, but a confused actor, or one allowed to hit its party, also counts its
    /// own side (not itself) as the other team.
    /// </summary>
    public static bool CheckTeamTypeStatusEffect(Actor target, TeamCheckType teamCheckType, Actor me)
    {
        if (target == null || me == null)
            return false;

        // A plain team match wins first, and the status effects only widen OtherTeam. For example,
        // with Confuse on me, a teammate passes OtherTeam, but me as the target still fails.
        if (CheckTeamType(target, teamCheckType, me.teamId))
            return true;

        if (teamCheckType == TeamCheckType.OtherTeam && target != me &&
            (ET_Confuse.IsEnable(me) || ET_PermitToAttackParty.IsEnable(me)))
            return true;

        return false;
    }

    public static bool IsAttackable(Actor target, Actor me)
    {
        // Targets that are dead, have no controller, are inactive or are untargetable fail before
        // any team check is made.
        if (target == null || me == null || target.dead || target.actorController == null)
            return false;
        if (target.actorController.gameObject.activeSelf == false)
            return false;
        if (target.actorController.IsTargetable() == false)
            return false;
        return CheckTeamTypeStatusEffect(target, TeamCheckType.OtherTeam, me);
    }

    /// <summary>
    /// Drops every target that can no longer be attacked (hidden, unhittable, frozen, ...);
    /// withCamera also releases the camera lock-on.
    /// </summary>
    public static void CheckAttackableAll(bool withCamera)
    {
        List<Actor> list = AllActors();
        for (int i = 0; i < list.Count; ++i)
        {
            Actor actor = list[i];
            // Only actors whose current target kind is Enemy are checked; targets chosen as allies
            // or as self are left alone.
            Actor target = actor.DebugGetTarget();
            if (target == null || actor.GetTargetType() != Ai.TargetType.Enemy)
                continue;
            if (IsAttackable(target, actor))
                continue;

            // The target is cleared before the camera check, so every actor loses an unattackable
            // target, but only a player's camera lock is released.
            actor.SetTargetActor(null, null, true);
            if (withCamera && actor.controllerType == CharacterControllerType.PLAYER && CameraController.camera3d != null)
                CameraController.camera3d.SetLockOff();
        }
    }

    /// <summary>
    /// Actors that carry the status effect; an empty id gives every actor.
    /// </summary>
    public static List<Actor> GetStatusEffectActorList(string statusEffectID)
    {
        List<Actor> all = AllActors();
        // With no filter the full list itself is returned, so callers receive the shared list and
        // not a copy.
        if (string.IsNullOrEmpty(statusEffectID))
            return all;

        List<Actor> result = new List<Actor>();
        for (int i = 0; i < all.Count; ++i)
        {
            if (all[i].statusEffect != null && all[i].statusEffect.FindStatusEffect(statusEffectID))
                result.Add(all[i]);
        }
        return result;
    }

    #endregion

    #region Distance and search

    /// <summary>
    /// Distance on the ground between the two, less their radii (never below 0).
    /// </summary>
    public static float GetDistance(Transform from, Transform to, float radius)
    {
        if (from == null || to == null)
            return float.MaxValue;
        // Measures the ground (XZ) distance minus the combined radius, clamped at 0. For example,
        // centers 5 apart with a radius of 1.5 give 3.5, and centers 1 apart give 0. Missing
        // transforms give float.MaxValue, which fails any range test.
        return Mathf.Max(0f, GameUtility.DistanceXZ(from.position, to.position) - radius);
    }

    private static bool MatchTargetType(Actor from, Actor actor, Ai.TargetType targetType, TriggerType triggerType)
    {
        if (actor == null || actor.actorController == null || actor.dead)
            return false;
        if (actor.actorController.gameObject.activeSelf == false)
            return false;

        // Enemy and any unlisted kind fall to the default case: not me, targetable, and on the
        // other side once status effects are counted. Player accepts any player-controlled actor,
        // including me.
        switch (targetType)
        {
            case Ai.TargetType.Me:
                return actor == from;
            case Ai.TargetType.Ally:
                return actor != from && CheckTeamType(actor, TeamCheckType.SameTeam, from.teamId);
            case Ai.TargetType.Player:
                return actor.controllerType == CharacterControllerType.PLAYER;
            case Ai.TargetType.TargetSelect:
                MonsterActor monster = actor as MonsterActor;
                // TargetSelect takes only other monsters, filtered by trigger type unless the
                // filter is NONE. It ignores teams.
                return actor != from && monster != null && (triggerType == TriggerType.NONE || monster.triggerType == triggerType);
            default:
                return actor != from && actor.actorController.IsTargetable() && CheckTeamTypeStatusEffect(actor, TeamCheckType.OtherTeam, from);
        }
    }

    private static List<Actor> FindCandidates(Actor from, float distance, Ai.TargetType targetType, TriggerType triggerType, string statusEffectID)
    {
        List<Actor> result = new List<Actor>();
        if (from == null)
            return result;

        // The status effect filter runs first, then the kind check, then the edge-to-edge distance
        // using both radii.
        List<Actor> list = GetStatusEffectActorList(statusEffectID);
        for (int i = 0; i < list.Count; ++i)
        {
            Actor actor = list[i];
            if (MatchTargetType(from, actor, targetType, triggerType) == false)
                continue;
            if (GetDistance(from.transform, actor.transform, from.radius + actor.radius) > distance)
                continue;
            result.Add(actor);
        }
        return result;
    }

    private static Transform GetLockOnTransform(Actor actor)
    {
        if (actor == null || actor.actorController == null)
            return null;
        return actor.actorController.lockOnBone != null ? actor.actorController.lockOnBone : actor.transform;
    }

    public static Actor FindNearTarget(Actor from, ref Transform lockOnTransform, float distance, Ai.TargetType targetType, TriggerType triggerType, string statusEffectID)
    {
        Actor found = null;
        float best = float.MaxValue;
        List<Actor> list = FindCandidates(from, distance, targetType, triggerType, statusEffectID);
        for (int i = 0; i < list.Count; ++i)
        {
            // The pick compares center distances on the ground; the radii count only in the range
            // test inside FindCandidates.
            float d = GameUtility.DistanceXZ(from.transform.position, list[i].transform.position);
            if (d < best)
            {
                best = d;
                found = list[i];
            }
        }
        // lockOnTransform is written only when a target is found, so otherwise the caller's old
        // value stays.
        if (found != null)
            lockOnTransform = GetLockOnTransform(found);
        return found;
    }

    public static Actor FindFarthestTarget(Actor from, ref Transform lockOnTransform, float distance, Ai.TargetType targetType, TriggerType triggerType, string statusEffectID)
    {
        Actor found = null;
        // Starting at -1 lets a candidate at distance 0 still be picked.
        float best = -1f;
        List<Actor> list = FindCandidates(from, distance, targetType, triggerType, statusEffectID);
        for (int i = 0; i < list.Count; ++i)
        {
            float d = GameUtility.DistanceXZ(from.transform.position, list[i].transform.position);
            if (d > best)
            {
                best = d;
                found = list[i];
            }
        }
        if (found != null)
            lockOnTransform = GetLockOnTransform(found);
        return found;
    }

    /// <summary>
    /// A random actor of the kind within distance (0 or less: any distance).
    /// </summary>
    public static Actor FindRandomTarget(Actor from, ref Transform lockOnTransform, float distance, Ai.TargetType targetType, TriggerType triggerType, string statusEffectID)
    {
        // A distance of 0 or less widens the range to float.MaxValue. Random.Range with int
        // arguments excludes the upper bound, so the index runs from 0 to Count-1.
        List<Actor> list = FindCandidates(from, distance > 0f ? distance : float.MaxValue, targetType, triggerType, statusEffectID);
        if (list.Count == 0)
            return null;

        Actor found = list[Random.Range(0, list.Count)];
        lockOnTransform = GetLockOnTransform(found);
        return found;
    }

    /// <summary>
    /// The score is the ground distance times (1 + angle/90). For example, a target 4 units
    /// straight ahead scores 4, while one 3 units away at 90 degrees scores 6, so the nearer side
    /// target loses to the one ahead.
    /// </summary>
    private static float ScoreInFront(Vector3 position, Vector3 forward, Actor actor, out float angle)
    {
        Vector3 dir = actor.transform.position - position;
        dir.y = 0f;
        forward.y = 0f;
        // A zero-length direction (the same spot) or a zero forward gives angle 0, so
        // Vector3.Angle is never given a zero vector.
        angle = dir.sqrMagnitude > 0f && forward.sqrMagnitude > 0f ? Vector3.Angle(forward, dir) : 0f;
        // Nearer and more in front scores lower.
        return dir.magnitude * (1f + angle / 90f);
    }

    /// <summary>
    /// The best enemy in front within the lock-on distance: near and close to forward.
    /// </summary>
    public static ActorController FindTarget(Vector3 position, Vector3 forward, TeamCheckType teamCheckType, Actor me, ref Transform lockOnBone)
    {
        // With a 90-degree limit, targets behind the forward line are skipped, and the score still
        // weighs the angle.
        return FindBestInFront(position, forward, teamCheckType, me, FIND_TARGET_HALF_ANGLE, ref lockOnBone);
    }

    /// <summary>
    /// The nearest enemy towards forward, any angle (the first lock-on of a battle).
    /// </summary>
    public static ActorController FindTarget_FirstLockOnInfo(Vector3 position, Vector3 forward, TeamCheckType teamCheckType, Actor me, ref Transform lockOnBone)
    {
        // float.MaxValue removes the angle limit, so any candidate in lock-on range counts, ranked
        // by the same score.
        return FindBestInFront(position, forward, teamCheckType, me, float.MaxValue, ref lockOnBone);
    }

    // The lock-on candidate with the lowest ScoreInFront within maxAngle of forward.
    private static ActorController FindBestInFront(Vector3 position, Vector3 forward, TeamCheckType teamCheckType, Actor me, float maxAngle, ref Transform lockOnBone)
    {
        ActorController found = null;
        float best = float.MaxValue;
        List<Actor> list = AllActors();
        for (int i = 0; i < list.Count; ++i)
        {
            Actor actor = list[i];
            if (IsLockOnCandidate(position, teamCheckType, me, actor) == false)
                continue;

            float angle;
            float score = ScoreInFront(position, forward, actor, out angle);
            // Vector3.Angle returns 0 to 180, so a limit of 90 drops only targets behind the
            // forward line.
            if (angle > maxAngle)
                continue;
            if (score < best)
            {
                best = score;
                found = actor.actorController;
            }
        }
        if (found != null)
            lockOnBone = GetLockOnTransform(found.actor);
        return found;
    }

    private static bool IsLockOnCandidate(Vector3 position, TeamCheckType teamCheckType, Actor me, Actor actor)
    {
        if (actor == null || actor == me || actor.dead || actor.actorController == null)
            return false;
        if (actor.actorController.gameObject.activeSelf == false || actor.actorController.IsTargetable() == false)
            return false;
        if (CheckTeamTypeStatusEffect(actor, teamCheckType, me) == false)
            return false;
        // The range is measured center to center on the ground against
        // LockOnProperty.lockOnLimitDistance, with no radii.
        return GameUtility.DistanceXZ(position, actor.transform.position) <= LockOnProperty.lockOnLimitDistance;
    }

    public static bool IsAbleLockOn(Vector3 position, Vector3 forward, TeamCheckType teamCheckType, Actor me, Actor target)
    {
        // Only the candidate tests are applied. forward is not used, so the target may be behind.
        return IsLockOnCandidate(position, teamCheckType, me, target);
    }

    /// <summary>
    /// The next enemy to the left (or right) of the current lock-on as seen from position.
    /// </summary>
    public static ActorController SwipeTarget(Vector3 position, Transform current, TeamCheckType teamCheckType, Actor me, ref Transform lockOnBone, bool toLeft)
    {
        if (current == null)
            return null;

        // Sides are measured from the line to the current lock-on. The current target is excluded
        // whether it matches by body transform or by lock-on bone.
        Vector3 baseDir = current.position - position;
        ActorController found = null;
        float best = float.MaxValue;
        List<Actor> list = AllActors();
        for (int i = 0; i < list.Count; ++i)
        {
            Actor actor = list[i];
            if (IsLockOnCandidate(position, teamCheckType, me, actor) == false)
                continue;
            if (actor.transform == current || GetLockOnTransform(actor) == current)
                continue;

            float angle = GameUtility.AngleXZ(baseDir, actor.transform.position - position);
            // toLeft keeps only angles below 0, and the other direction only angles above 0; an
            // angle of exactly 0 is skipped either way. The smallest absolute angle wins, so the
            // nearest target over is chosen and not the outermost one.
            if (toLeft ? angle >= 0f : angle <= 0f)
                continue;
            if (Mathf.Abs(angle) < best)
            {
                best = Mathf.Abs(angle);
                found = actor.actorController;
            }
        }
        if (found != null)
            lockOnBone = GetLockOnTransform(found.actor);
        return found;
    }

    #endregion

    #region Attacks

    /// <summary>
    /// True when the target stands inside the attack area relative to the attacker.
    /// </summary>
    private static bool IsInArea(Transform attacker, Actor target, float nearDistance, float farDistance, float angleRange, float offsetForward, float offsetRight, float heightMin, float heightMax)
    {
        // The area center is shifted along the attacker's forward and right. The offset to the
        // target is then turned into the attacker's local axes with InverseTransformDirection,
        // which ignores scale.
        Vector3 center = attacker.position + attacker.forward * offsetForward + attacker.right * offsetRight;
        Vector3 local = attacker.InverseTransformDirection(target.transform.position - center);
        // The radius widens the ring both ways: the far test uses the target's near edge and the
        // near test its far edge. For example, with far 5 and radius 1, a center at 5.8 gives 4.8
        // and is inside.
        float distance = new Vector2(local.x, local.z).magnitude - target.radius;
        if (distance > farDistance || new Vector2(local.x, local.z).magnitude + target.radius < nearDistance)
            return false;
        // The height is the local y offset from the area center, in the attacker's frame.
        if (local.y < heightMin || local.y > heightMax)
            return false;
        // The angle check runs only for a partial arc (0 < angleRange < 360) and only when the
        // near edge lies past the center. Atan2(x, z) measures from local forward, so angleRange
        // 90 accepts targets within 45 degrees either side.
        if (angleRange > 0f && angleRange < 360f && distance > 0f)
        {
            float angle = Mathf.Abs(Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg);
            if (angle > angleRange * 0.5f)
                return false;
        }
        return true;
    }

    private static bool IsInArea(Transform attacker, Actor target, ActorAttack attack)
    {
        // For any action other than ATTACK, combined areas are used when present, and a hit in any
        // one of them counts. An ATTACK action uses the attack's own area.
        if (attack.combineAttackData != null && attack.combineAttackData.Count > 0 && attack.action != AniIdKind.ATTACK)
        {
            for (int i = 0; i < attack.combineAttackData.Count; ++i)
            {
                ActorCombineAttack c = attack.combineAttackData[i];
                if (IsInArea(attacker, target, c.nearDistance, c.farDistance, c.angleRange, c.offsetForward, c.offsetRight, c.heightMin, c.heightMax))
                    return true;
            }
            return false;
        }
        return IsInArea(attacker, target, attack.nearDistance, attack.farDistance, attack.angleRange, attack.offsetForward, attack.offsetRight, attack.heightMin, attack.heightMax);
    }

    /// <summary>
    /// Hits every target inside the attack's area that this attack has not hit yet; returns how
    /// many were hit.
    /// </summary>
    public static int Attack(ActorController attacker, ActorAttack attack, int frame)
    {
        if (attacker == null || attacker.actor == null || attack == null)
            return 0;
        // When the trust condition fails, nothing is hit and 0 is returned.
        if (attacker.actor.CheckTrustCondition(attacker.actor.GetTrustConditionList(), attack.trustCondition) == false)
            return 0;

        int count = 0;
        // A copy is looped over, so changes to the team manager's list during the hits do not
        // disturb the loop.
        List<Actor> list = new List<Actor>(AllActors());
        for (int i = 0; i < list.Count; ++i)
        {
            Actor target = list[i];
            if (CanHit(attacker.actor, target, attack.teamCheckType) == false)
                continue;
            // attackList holds the transforms already hit, so each target is hit at most once
            // while its transform stays in that list.
            if (attacker.attackList.Contains(target.transform))
                continue;
            if (IsInArea(attacker.transform, target, attack) == false)
                continue;

            attacker.attackList.Add(target.transform);
            // A null stat means the attacker's live stats are used, and a null projectile marks
            // this as a direct hit.
            ApplyHit(attacker, null, target, attack, attack.hitPercent, null);
            count++;
        }
        return count;
    }

    private static bool CanHit(Actor attacker, Actor target, TeamCheckType teamCheckType)
    {
        if (target == null || target == attacker || target.actorController == null || target.dead)
            return false;
        if (target.actorController.gameObject.activeSelf == false)
            return false;
        // This test uses IsHittable, not IsTargetable, so an actor that cannot be targeted may
        // still be hit.
        if (target.actorController.IsHittable() == false)
            return false;
        return CheckTeamTypeStatusEffect(target, teamCheckType, attacker);
    }

    /// <summary>
    /// Pulls (or pushes) the enemies inside the area towards the attacker while it lasts.
    /// </summary>
    public static void Gravity(ActorController attacker, ActorAttack attack, int frame)
    {
        if (attacker == null || attack == null)
            return;

        List<Actor> list = AllActors();
        for (int i = 0; i < list.Count; ++i)
        {
            Actor target = list[i];
            if (CanHit(attacker.actor, target, attack.teamCheckType) == false)
                continue;
            // Static and frozen actors are not pulled.
            if (target.GetStaticType() == StaticType.STATIC || ET_Freeze.IsEnable(target))
                continue;
            if (IsInArea(attacker.transform, target, attack) == false)
                continue;

            target.actorController.SetGravity(attacker.transform, attack.gravityPower);
        }
    }

    /// <summary>
    /// A projectile reached target: the hit uses the projectile's data and its owner's stats.
    /// </summary>
    public static void AttackProjectile(Projectile projectile, ActorController target, List<Renderer> renderers)
    {
        if (projectile == null || target == null || projectile.actorController == null)
            return;

        ActorProjectile info = projectile.actorProjectileInfo;
        // The damage percent grows with the pierce bonus. For example, hit percent 1.2 with a
        // pierce ratio of 0.5 gives 1.8.
        float percent = projectile.GetHitPercent() * (1f + projectile.GetPierceAddDamageRatio());
        // When the projectile divides its damage, the owner's ratio scales the percent again.
        if (info.damageDivide != 0 && projectile.actorController.actor != null)
            percent *= projectile.actorController.actor.GetProjectileDamageDivideRatio(projectile);

        // projectile.Stat is passed, so the attack stat comes from the projectile's snapshot
        // instead of the owner's current stats.
        ApplyHit(projectile.actorController, projectile.Stat, target.actor, info, percent, projectile);
    }

    /// <summary>
    /// A projectile reached a boss part: the boss takes the hit and the part (found by the collider)
    /// takes the same damage, breaking when its HP runs out. False when the part ignores hits.
    /// </summary>
    public static bool ProjectileBossParts(Projectile projectile, Collider col, BossMonsterActor boss)
    {
        if (projectile == null || boss == null || boss.actorController == null || boss.dead)
            return false;

        PartsInfo parts = null;
        // The part is the first one whose collider list holds the hit collider. With no match, the
        // boss still takes the hit but no part takes damage.
        for (int i = 0; i < boss.GetPartsCount() && parts == null; ++i)
        {
            PartsInfo info = boss.GetPartsInfoByIndex(i);
            if (info != null && col != null && info.colliderList.Contains(col))
                parts = info;
        }
        // A part set to ignore hits blocks the whole hit, including the damage to the boss.
        if (parts != null && parts.ignoreHit)
            return false;

        ActorProjectile data = projectile.actorProjectileInfo;
        float percent = projectile.GetHitPercent() * (1f + projectile.GetPierceAddDamageRatio());
        // This percent gets the pierce bonus but not the damage divide ratio used in
        // AttackProjectile.
        int damage = ApplyHit(projectile.actorController, projectile.Stat, boss, data, percent, projectile);
        if (parts == null || damage <= 0)
            return true;

        Actor attacker = projectile.actorController.actor;
        float bonus = attacker != null ? attacker.GetFloatStat(FloatStatType.PartsHPAttackBonus, attacker, boss) : 0f;
        boss.OnHitEffect(parts);
        // The part's damage is the boss's damage scaled by the attacker's parts bonus: 200 damage
        // with a 0.25 bonus adds 250 to the part. When AddDamage returns true, the break is run
        // and the attacker gets the projectile's break buffs and its own.
        if (parts.AddDamage(Mathf.RoundToInt(damage * (1f + bonus))))
        {
            boss.OnPartsBreak(parts);
            if (attacker != null)
            {
                attacker.ApplyStatusEffect(data.partsBreakBuffStatusEffectList, attacker);
                attacker.ApplyStatusEffect(attacker.GetPartsBreakStatusEffectList_Buff(), attacker, attacker, boss);
            }
        }
        return true;
    }

    /// <summary>
    /// A scene bullet hit target (or, with no target, exploded): damage from the bullet's stats.
    /// </summary>
    public static void AttackBullet(ActorController target, List<Renderer> renderers, ActorBullet bullet)
    {
        if (bullet == null || bullet.Stat == null)
            return;

        List<Actor> targets = new List<Actor>();
        // A direct hit affects only that target. Otherwise every actor within the blast range plus
        // its own radius, by 3D distance, is a candidate.
        if (target != null)
        {
            targets.Add(target.actor);
        }
        else
        {
            List<Actor> list = AllActors();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].actorController != null && Vector3.Distance(list[i].transform.position, bullet.transform.position) <= bullet.m_BombRange + list[i].radius)
                    targets.Add(list[i]);
            }
        }

        for (int i = 0; i < targets.Count; ++i)
        {
            Actor defender = targets[i];
            // Actors of the bullet's own character style are spared, and so are unhittable ones.
            if (defender == null || defender.dead || defender.actorType == bullet.m_CharacterStyle)
                continue;
            if (defender.actorController == null || defender.actorController.IsHittable() == false)
                continue;

            int attack = bullet.Stat._intStatType[(int)IntStatType.Attack_Physical];
            int defense = defender.GetIntStat(IntStatType.Defense_Physical, false, null, defender);
            // Damage is attack times percent minus half the defense, with no critical or element,
            // and at least 1. For example, attack 100, percent 1.2 and defense 40 give 120 - 20 =
            // 100.
            int damage = Mathf.Max(1, Mathf.RoundToInt(attack * bullet.m_AttackPercent - defense * 0.5f));
            defender.AddHp(-damage);
            defender.PlayHit(damage, HitEffectType.Hit_Void, null, 0);
            PlayHitReaction(defender, bullet.m_HitID, bullet.m_HitDistance, null);
            // No attacker and no element are passed, so the shown number is the plain damage.
            DamageNumber(null, defender.actorController, defender.transform.position, false, false, damage, ElementalType.NONE, 0);
        }
    }

    /// <summary>
    /// The position of the element within the per-element stat runs that start at
    /// Attack_ElementalFire and Defense_ElementalFire. NONE and any other type give -1, which turns
    /// elemental damage off.
    /// </summary>
    private static int GetElementIndex(ElementalType elementalType)
    {
        switch (elementalType)
        {
            case ElementalType.FIRE: return 0;
            case ElementalType.ICE: return 1;
            case ElementalType.WIND: return 2;
            case ElementalType.LIGHT: return 3;
            case ElementalType.DARK: return 4;
        }
        return -1;
    }

    /// <summary>
    /// The element (1-based, as the equipment resist arrays count them) that this element's gear
    /// defends against: fire-ice, wind-light... pairs of the elemental cycle.
    /// </summary>
    public static int DefenseCounterElementalType(ElementalType elementalType)
    {
        switch (elementalType)
        {
            case ElementalType.FIRE: return (int)ElementalType.ICE;
            case ElementalType.ICE: return (int)ElementalType.FIRE;
            case ElementalType.WIND: return (int)ElementalType.WIND;
            case ElementalType.LIGHT: return (int)ElementalType.DARK;
            case ElementalType.DARK: return (int)ElementalType.LIGHT;
        }
        // Any other type, including NONE, gives the fire value.
        return (int)ElementalType.FIRE;
    }

    /// <summary>
    /// Keeps the more important of two hit effects (a parts break beats a plain hit).
    /// </summary>
    public static void SetHitEffectType(HitEffectType newType, ref HitEffectType type)
    {
        // A lower enum value ranks higher, and None is always replaced. For example, the current
        // effect gives way to LastKill only when LastKill's value is lower.
        if (type == HitEffectType.None || newType < type)
            type = newType;
    }

    /// <summary>
    /// The effect is the void hit (or the critical void hit) plus an element offset: wind 1, fire
    /// 2, ice 3, light 4, dark 5, none 0. For example, a critical fire hit gives Hit_Critical_Void
    /// + 2.
    /// </summary>
    private static HitEffectType GetHitEffectType(ElementalType elementalType, bool critical)
    {
        int index = GetElementIndex(elementalType);
        int offset;
        switch (elementalType)
        {
            case ElementalType.WIND: offset = 1; break;
            case ElementalType.FIRE: offset = 2; break;
            case ElementalType.ICE: offset = 3; break;
            case ElementalType.LIGHT: offset = 4; break;
            case ElementalType.DARK: offset = 5; break;
            default: offset = 0; break;
        }
        if (index < 0)
            offset = 0;
        return (HitEffectType)((critical ? (int)HitEffectType.Hit_Critical_Void : (int)HitEffectType.Hit_Void) + offset);
    }

    /// <summary>
    /// Works out and applies one hit: damage from attack and defense stats, critical, element,
    /// stun, the hit reaction, effects, SP and status effects. stat (a projectile's snapshot) is
    /// used for the attack when given. Returns the damage dealt.
    /// </summary>
    private static int ApplyHit(ActorController attackerController, BaseStat stat, Actor defender, ActorHitInfo hit, float hitPercent, Projectile projectile)
    {
        Actor attacker = attackerController.actor;
        if (attacker == null || defender == null || defender.actorController == null)
            return 0;

        bool magical = hit.attackAttrType == AttackAttrType.MAGICAL;
        IntStatType attackStat = magical ? IntStatType.Attack_Magical : IntStatType.Attack_Physical;
        IntStatType defenseStat = magical ? IntStatType.Defense_Magical : IntStatType.Defense_Physical;

        // A snapshot stat (from a projectile) supplies its own attack plus universal attack;
        // otherwise the attacker's current stats against this defender are used. Defense always
        // comes from the defender's live stats.
        int attack = stat != null ? stat._intStatType[(int)attackStat] + stat._intStatType[(int)IntStatType.Universal_Attack]
                                  : attacker.GetIntStat(attackStat, false, attacker, defender) + attacker.GetIntStat(IntStatType.Universal_Attack, false, attacker, defender);
        int defense = defender.GetIntStat(defenseStat, false, attacker, defender);
        float penetrate = attacker.GetFloatStat(magical ? FloatStatType.DefenseMagicalPenetrate : FloatStatType.DefensePhysicalPenetrate, attacker, defender);
        // Penetration removes a share of the defense, clamped so that between none and all of it
        // is removed: penetrate 0.3 leaves 70%.
        float defenseValue = defense * Mathf.Clamp01(1f - penetrate);

        // Base damage is attack times percent minus half the effective defense, raised to at least
        // 10% of attack times percent. For example, attack 200, percent 1.0 and defense 100 with
        // penetrate 0.2 give 200 - 40 = 160; against defense 500 the result would be -50, which
        // rises to 20.
        float damage = attack * hitPercent - defenseValue * 0.5f;
        damage = Mathf.Max(attack * hitPercent * 0.1f, damage);
        // The trust bonus, the special-action bonus and a random 95-105% spread each multiply the
        // damage in turn.
        damage *= 1f + attacker.GetTrustValue(attacker.GetTrustAddDamageRateList(), defender);
        if (attacker.IsPlayingSpecialAction())
            damage *= 1f + attacker.GetFloatStat(FloatStatType.SpecialAttackDamageRate, attacker, defender);
        damage *= Random.Range(0.95f, 1.05f);

        bool critical = false;
        // The critical chance is the attacker's rate plus the trust rate minus the defender's
        // resist, and a chance of 0 or less never crits. A critical multiplies by 1.5 plus the
        // attacker's added rate, for example 1.5 + 0.3 = 1.8.
        float criticalRate = attacker.GetFloatStat(FloatStatType.CriticalApplyRate, attacker, defender)
                             + attacker.GetTrustValue(attacker.GetTrustCriticalRateList(), defender)
                             - defender.GetFloatStat(FloatStatType.CriticalResist, attacker, defender);
        if (criticalRate > 0f && Random.value < criticalRate)
        {
            critical = true;
            damage *= CRITICAL_DAMAGE_RATE + attacker.GetFloatStat(FloatStatType.CriticalDamageAddRate, attacker, defender);
        }

        bool speciesBonus = attacker.IsCounterSpeciesByClassType(defender.GetMonsterSpecies());
        // A species counter adds a flat 20%.
        if (speciesBonus)
            damage *= 1.2f;

        // The hit's own element wins; otherwise the attacker's element is used.
        ElementalType elementalType = hit.elementalType != ElementalType.NONE ? hit.elementalType : attacker.GetElementalType();
        int elementalDamage = 0;
        int elementIndex = GetElementIndex(elementalType);
        if (elementIndex >= 0)
        {
            // The per-element stats are found by adding the index to the fire stat, so those enum
            // entries must stay consecutive and in this order.
            float attackRate = attacker.GetFloatStat((FloatStatType)((int)FloatStatType.Attack_ElementalFire + elementIndex), attacker, defender)
                               + attacker.GetFloatStat(FloatStatType.Attack_AllElementalDamage, attacker, defender);
            float defenseRate = defender.GetFloatStat((FloatStatType)((int)FloatStatType.Defense_ElementalFire + elementIndex), attacker, defender)
                                + defender.GetFloatStat(FloatStatType.Defense_AllElementalDamage, attacker, defender);
            // Elemental damage comes on top of the main damage: damage × elemental value × (1 +
            // attack rate) × (1 - defense rate, clamped to 0..1). For example, 100 × 0.5 × 1.2 ×
            // 0.8 = 48.
            elementalDamage = Mathf.Max(0, Mathf.RoundToInt(damage * attacker.GetElementalValue() * (1f + attackRate) * Mathf.Clamp01(1f - defenseRate)));
        }

        // The main part is at least 1, while the elemental part may be 0.
        int totalDamage = Mathf.Max(1, Mathf.RoundToInt(damage)) + elementalDamage;

        // A defender with a hit count loses one count per hit instead of HP, whatever the damage.
        if (defender.maxHitCount > 0)
            defender.DecreaseHitCount();
        else
            defender.AddHp(-totalDamage);

        // Stun gauge
        float stun = 0f;
        // Stun applies only to defenders with a stun gauge. The attacker's stun stat times the
        // hit's stun damage times (1 + stun rate) is subtracted from the current value, for
        // example 10 × 2 × 1.5 = 30.
        if (defender.GetMaxStunValue() > 0)
        {
            stun = attacker.GetIntStat(IntStatType.StunAttack, false, attacker, defender) * hit.stunDamage
                         * (1f + attacker.GetFloatStat(FloatStatType.StunAttack_Rate, attacker, defender));
            if (stun > 0f)
                defender.SetStun(defender.GetStunValue() - stun);
        }

        // dead is read after HP was reduced, so a killing hit switches the effect to LastKill when
        // LastKill ranks higher.
        HitEffectType effectType = GetHitEffectType(elementalType, critical);
        if (defender.dead)
            SetHitEffectType(HitEffectType.LastKill, ref effectType);

        defender.PlayHit(totalDamage, effectType, attacker, hit.hitSP);
        // LAST means no reaction played; it is the value sent when the defender died or nothing
        // could play.
        ActionKind reaction = ActionKind.LAST;
        // A living defender plays a reaction. A dead hero goes into its death, and any other dead
        // actor gets the monster launch, which checks the type and mode itself.
        if (defender.dead == false)
            reaction = PlayHitReaction(defender, hit.hitAction, hit.hitDistance, attacker);
        else if (defender is PlayerActor)
            KillPlayer((PlayerActor)defender, attacker);
        else
            LaunchKilledMonster(defender);

        if (hit.hitWaitTimes > 0f)
        {
            // The attacker's hit pause is skipped for projectile hits, while the defender's
            // applies either way.
            if (attackerController.actorFlash != null && projectile == null)
                attackerController.actorFlash.HitWaitTimes(hit.hitWaitTimes);
            if (defender.actorController.actorFlash != null)
                defender.actorController.actorFlash.HitWaitTimes(hit.hitWaitTimes);
        }

        if (hit.hitSP > 0)
            attacker.AddSP(hit.hitSP);

        if (CameraController.game3d != null)
            CameraController.game3d.CreateHitEffectObject(defender.actorController, attackerController.transform, effectType, defender.GetEffectScale());

        // The main part is passed without the element, and DamageNumber adds the element back to
        // show the total.
        DamageNumber(attackerController, defender.actorController, defender.transform.position, critical, speciesBonus, totalDamage - elementalDamage, elementalType, elementalDamage);

        // A nest raid: a hit this client worked out (its hero's, or the host's monsters') goes to the room, with the
        // target's HP (a hit-count monster's count) after it; the others apply it (SimulationManager.OnAttack).
        if (GameTestProperty.bSimulationMode && attacker.controllerType != CharacterControllerType.SIMULATE)
        {
            SimulationManager.instance.SendAttackInfo(attacker.GetGUID(), defender.GetGUID(), totalDamage, critical, speciesBonus, elementalDamage, (int)elementalType,
                stun, Vector3.zero, defender.maxHitCount > 0 ? defender.nowHitCount : defender.GetHp(), 0, (int)reaction, (int)effectType);
        }

        // Status effects
        if (string.IsNullOrEmpty(hit.statusEffectList) == false && Random.value <= hit.statusEffectApplyRatio)
            defender.ApplyStatusEffect(hit.statusEffectList, attacker);
        // The self buffs for each hit are applied once per projectile. The flag set here stops
        // later hits from the same projectile from applying them again, while direct hits apply
        // them every time.
        if (projectile == null || projectile.appliedPerHitBuffStatusEffect == false)
        {
            attacker.ApplyStatusEffect(hit.perHitBuffStatusEffectList, attacker);
            attacker.ApplyStatusEffect(attacker.GetPerHitStatusEffectList_Buff(), attacker, attacker, defender);
            if (projectile != null)
                projectile.appliedPerHitBuffStatusEffect = true;
        }
        // The attacker's debuffs go onto the defender on every hit, whether from a projectile or
        // not.
        defender.ApplyStatusEffect(attacker.GetPerHitStatusEffectList_Debuff(), attacker, attacker, defender);

        // The kill buffs use dead as set by this hit's change to HP.
        if (defender.dead)
        {
            attacker.ApplyStatusEffect(hit.perKillBuffStatusEffectList, attacker);
            attacker.ApplyStatusEffect(attacker.GetPerKillStatusEffectList(), attacker, attacker, defender);
        }

        // The controller's hit event runs last, after all other effects, with the total damage and
        // whether a projectile caused it.
        defender.actorController.OnHitEvent(attackerController, projectile != null, totalDamage);
        return totalDamage;
    }

    /// <summary>
    /// A killing blow in a mission throws the monster up; on landing ActorController runs its
    /// death (the drop, the kill count), so the body goes into the air hit even where hits are
    /// ignored. Outside a mission monsters take no hits (MonsterActor.PlayHit). Its AI stops, so it does not act on in
    /// the air.
    /// </summary>
    private static void LaunchKilledMonster(Actor defender)
    {
        ActorController controller = defender.actorController;
        // Only monsters that have an in-air hit action are thrown, and only in
        // MissionClearQuestModeController.
        if (defender.actorType != ActorType.MONSTER || controller.GetAction(ActionKind.HIT_IN_AIR) == null)
            return;
        if ((GameManager.instance.currentGameModeController is MissionClearQuestModeController) == false)
            return;

        if (defender.actorAi != null)
            defender.actorAi.DeactiveAI(true);

        controller.SetAnimation(ActionKind.HIT_IN_AIR, 0, 0.05f);
        controller.JumpSpeed(DEATH_LAUNCH_HEIGHT, 0f);
    }

    /// <summary>
    /// A killing blow on a hero (in PVP or from a mission's monster): the hero's AI stops and it plays its death
    /// (ActorController ends it with EndDeadAnimation, which offers the revival in a mission), and the quest manager
    /// counts the death, ending a PVP battle once a team is down.
    /// </summary>
    private static void KillPlayer(PlayerActor defender, Actor attacker)
    {
        defender.EnterDeadAnimation();
        defender.actorAi.DeactiveAI(true);
        defender.actorController.SetAnimation(ActionKind.DIE, 0, 0.2f);
        QuestManager.instance.PlayerDead(defender, attacker);
    }

    /// <summary>
    /// Plays the hit reaction the hit asks for, unless the current action ignores hits; hard hits
    /// also push the target back. Returns the reaction played (LAST for none).
    /// </summary>
    private static ActionKind PlayHitReaction(Actor defender, HitId hitId, float hitDistance, Actor attacker)
    {
        ActorController controller = defender.actorController;
        // NOT_HIT_ACTION, frozen or static defenders, and a current action that ignores hits (the
        // PVP flag for PVP players) all give no reaction.
        if (controller == null || hitId == HitId.NOT_HIT_ACTION)
            return ActionKind.LAST;
        if (ET_Freeze.IsEnable(defender) || defender.GetStaticType() == StaticType.STATIC)
            return ActionKind.LAST;

        ActorAction current = controller.GetAction();
        if (current != null && (defender.IsPvpPlayer() ? current.actorBasic.pvpHitActionIgnore : current.actorBasic.hitActionIgnore) != 0)
            return ActionKind.LAST;

        ActionKind reaction;
        // Hard downs and stun downs knock the defender down, a hard air hit launches it, and every
        // other hit id gives a small bounce.
        switch (hitId)
        {
            case HitId.HIT_HARD_DOWN:
            case HitId.HIT_STUN_DOWN:
                reaction = ActionKind.HIT_DOWN;
                break;
            case HitId.HIT_HARD_AIR:
                reaction = ActionKind.HIT_IN_AIR;
                break;
            default:
                reaction = ActionKind.HIT_SMALL_BOUNCE;
                break;
        }

        // If the actor lacks that action, nothing plays and no knockback is applied.
        if (controller.GetAction(reaction) == null)
            return ActionKind.LAST;

        controller.SetAnimation(reaction, 0, 0.05f);
        // Knockback needs an attacker and a positive distance and skips HIT_NORMAL, so bullet
        // reactions, which pass no attacker, never push.
        if (attacker != null && hitDistance > 0f && hitId != HitId.HIT_NORMAL)
            controller.Knockback(attacker, hitDistance);
        return reaction;
    }

    /// <summary>
    /// Shows the damage taken over the target (critical and element tell the HUD how to draw it).
    /// </summary>
    public static void DamageNumber(ActorController attacker, ActorController target, Vector3 position, bool critical, bool speciesDamage, int damage, ElementalType elementalType, int elementalDamage)
    {
        if (target == null || target.actor == null)
            return;
        // The main and elemental damage are shown as a single number.
        target.actor.ShowHitDamage(damage + elementalDamage);
    }

    #endregion
}
