/*
 * One instance per actor holds its status effects, keyed by status effect id, with one effect
 * instance per effect type of the table entry. ApplyStatusEffect resolves the entry in
 * StatusEffectTable and checks blocking groups, then clears removal and same-group entries before
 * it creates, stores and calls OnApply on the new instances. OnUpdate advances each instance's
 * elapsed time every frame and drops an id once all its instances are destroyed. All removal goes
 * through RemoveStatusEffect, which calls OnRemove and notifies the actor. Initialize must run
 * first, because with no actor every apply is refused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The status effects on one actor: applying them from the status effect table (group levels,
/// removals and immunities included), counting their time down, and the stat changes they make.
/// </summary>
public class ActorStatusEffect
{
    /// <summary>
    /// Debuff entries have their life time shortened in GetLifeTime. Special entries are the only
    /// ones that may be applied to a dead actor.
    /// </summary>
    public enum BuffType
    {
        Buff = 0,
        Debuff = 1,
        Special = 2
    }

    public enum CasterType
    {
        Self = 0,
        Target = 1,
        All = 2
    }

    private Actor _actor;
    private readonly Dictionary<string, List<EffectTypeBase>> _currentStateEffectList = new Dictionary<string, List<EffectTypeBase>>();
    /// <summary>
    /// A scratch list reused by OnUpdate. It is cleared at the start of each pass and holds the ids
    /// to remove once the pass ends.
    /// </summary>
    private readonly List<string> _removeKeys = new List<string>();
    /// <summary>
    /// Seconds of fever left. OnUpdate counts it down to 0, and SetFeverTime can only raise it.
    /// </summary>
    private float _feverTime;
    private ElementalType _savedChargingElementalType;

    public Actor actor
    {
        get { return _actor; }
    }

    /// <summary>
    /// Effect instances by status effect id.
    /// </summary>
    public Dictionary<string, List<EffectTypeBase>> CurrentStateEffectList
    {
        get { return _currentStateEffectList; }
    }

    public void Initialize(Actor owner)
    {
        _actor = owner;
        // The owner is set before the clear, so the removals here notify the new owner.
        // Re-initializing drops every effect, the permanent ones included.
        FinalizeStatusEffect(false);
        _feverTime = 0f;
    }

    /// <summary>
    /// Removes every effect; keepPermanent keeps the actor's permanent ones.
    /// </summary>
    public void FinalizeStatusEffect(bool keepPermanent)
    {
        // The permanent list is consulted only when keepPermanent is set and an actor exists.
        List<string> permanent = keepPermanent && _actor != null ? _actor.GetPermanenStatusEffectList() : null;
        // The keys are copied because RemoveStatusEffect changes the dictionary, and enumerating
        // it directly would then throw.
        List<string> keys = new List<string>(_currentStateEffectList.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            if (permanent != null && permanent.Contains(keys[i]))
                continue;
            RemoveStatusEffect(keys[i]);
        }
    }

    public void OnUpdate(float deltaTime)
    {
        if (_feverTime > 0f)
            _feverTime = Mathf.Max(0f, _feverTime - deltaTime);

        if (_currentStateEffectList.Count == 0)
            return;

        _removeKeys.Clear();
        // Working over a copy lets the dictionary change during the pass. TryGetValue then skips
        // an id already removed earlier in the same pass.
        List<string> keys = new List<string>(_currentStateEffectList.Keys);
        for (int k = 0; k < keys.Count; ++k)
        {
            List<EffectTypeBase> list;
            if (_currentStateEffectList.TryGetValue(keys[k], out list) == false)
                continue;

            bool alive = false;
            for (int i = 0; i < list.Count; ++i)
            {
                EffectTypeBase effect = list[i];
                // Destroyed instances get no time and do not keep their id alive.
                if (effect.Destroy)
                    continue;

                // Elapsed time grows before OnUpdate, so the effect already sees this frame's time
                // when it checks expiry.
                effect.ElapsedTime += deltaTime;
                effect.OnUpdate(deltaTime);
                if (effect.IsExpired)
                    effect.Destroy = true;
                if (effect.Destroy == false)
                    alive = true;
            }
            // An id is removed only when every instance is destroyed; one live instance keeps the
            // whole list.
            if (alive == false)
                _removeKeys.Add(keys[k]);
        }

        // Removal runs after the pass and goes through RemoveStatusEffect, so OnRemove also
        // reaches the instances that had already expired.
        for (int i = 0; i < _removeKeys.Count; ++i)
            RemoveStatusEffect(_removeKeys[i]);
    }

    /// <summary>
    /// Applies the table entry statusEffectId. Refused when the actor is dead or one of its groups
    /// is blocked by an active effect; a same-group effect is replaced, a re-applied one gets its
    /// time renewed (up to maxLifeTimeWhenDuplicating when that is set).
    /// </summary>
    public bool ApplyStatusEffect(string statusEffectId, Actor applierActor, bool bSimulated = false)
    {
        if (_actor == null || string.IsNullOrEmpty(statusEffectId))
            return false;

        StatusEffectTable table = TableManager.instance.GetTable<StatusEffectTable>();
        if (table == null)
            return false;

        // The id is trimmed for the lookup, but the entry is stored under info.statusEffectID.
        StatusEffectDataInfo info = table.GetStatusEffectData(statusEffectId.Trim());
        if (info == null)
            return false;

        if (_actor.dead && info.buffType != BuffType.Special)
            return false;

        // Blocking is checked before any removal, so a refused entry leaves the current effects
        // unchanged.
        if (IsBlocked(info, table))
            return false;

        // The removal groups are cleared first. If the list names the entry's own group, an
        // existing copy is removed here, and the entry is then created fresh instead of renewed.
        for (int i = 0; i < info.removeStatusEffectGroupList.Count; ++i)
            RemoveStatusEffectGroup(info.removeStatusEffectGroupList[i]);

        float lifeTime = GetLifeTime(info, applierActor);

        List<EffectTypeBase> current;
        if (_currentStateEffectList.TryGetValue(info.statusEffectID, out current))
        {
            for (int i = 0; i < current.Count; ++i)
            {
                if (info.maxLifeTimeWhenDuplicating > 0f)
                    current[i].LifeTime = Mathf.Min(current[i].LifeTime - current[i].ElapsedTime + lifeTime, info.maxLifeTimeWhenDuplicating) + current[i].ElapsedTime;
                else
                    current[i].ElapsedTime = 0f;
                // This revives instances that expired this frame but were not yet removed.
                current[i].Destroy = false;
            }
            // A renewal calls no OnApply again, but the actor is still notified.
            _actor.OnApplyStatusEffect(info, applierActor, bSimulated);
            return true;
        }

        // The same-group clearing runs only for a new id, since a present id returned above, so an
        // entry never removes itself here.
        if (string.IsNullOrEmpty(info.statusEffectGroup) == false)
            RemoveStatusEffectGroup(info.statusEffectGroup);

        // PvP players use a separate list of effect types.
        List<string> effectTypes = _actor.IsPvpPlayer() ? info.pvpEffectTypeList : info.effectTypeList;
        List<EffectTypeBase> list = new List<EffectTypeBase>();
        for (int i = 0; i < effectTypes.Count; ++i)
        {
            EffectTypeData typeData = table.GetEffectTypeData(effectTypes[i]);
            // Effect type ids missing from the table, and types that Create cannot build, are
            // skipped without notice.
            if (typeData == null)
                continue;

            EffectTypeBase effect = EffectTypeBase.Create(typeData.effectType);
            if (effect == null)
                continue;

            effect.statusEffectId = info.statusEffectID;
            effect.effectTypeId = effectTypes[i];
            // Each instance gets its own copy of the parameters, so changing them does not touch
            // the table data.
            effect.parameter = new List<string>(typeData.parameter);
            effect.owner = this;
            effect.applier = applierActor;
            effect.InitializeTime = Time.time;
            effect.LifeTime = lifeTime;
            list.Add(effect);
        }

        // An entry without effect types still counts as applied (an icon or a marker state).
        if (list.Count == 0)
        {
            EffectTypeBase marker = new ET_State();
            marker.statusEffectId = info.statusEffectID;
            marker.owner = this;
            marker.applier = applierActor;
            marker.InitializeTime = Time.time;
            marker.LifeTime = lifeTime;
            list.Add(marker);
        }

        // The list is stored before OnApply, so during OnApply FindStatusEffect already returns
        // true for this id.
        _currentStateEffectList.Add(info.statusEffectID, list);
        for (int i = 0; i < list.Count; ++i)
            list[i].OnApply();

        _actor.OnApplyStatusEffect(info, applierActor, bSimulated);
        return true;
    }

    private bool IsBlocked(StatusEffectDataInfo info, StatusEffectTable table)
    {
        if (string.IsNullOrEmpty(info.statusEffectGroup))
            return false;

        // The entry is blocked when any stored entry names its group in
        // noApplyStatusEffectGroupList, even if that entry's instances are all marked destroyed.
        foreach (KeyValuePair<string, List<EffectTypeBase>> item in _currentStateEffectList)
        {
            StatusEffectDataInfo active = table.GetStatusEffectData(item.Key);
            if (active != null && active.noApplyStatusEffectGroupList.Contains(info.statusEffectGroup))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Debuffs are shortened by the actor's DebuffTimeReduce rate.
    /// </summary>
    private float GetLifeTime(StatusEffectDataInfo info, Actor applierActor)
    {
        float lifeTime = info.lifeTime;
        // Only timed debuffs change; a life time of 0 or less passes through as it is. Example: 10
        // s with a reduce of 0.3 gives 7 s. A reduce of 1 or more gives 0, which
        // RemoveLoopEffectObject then treats as looping. A negative reduce is clamped to a factor
        // of 1, so it never lengthens the time.
        if (lifeTime > 0f && info.buffType == BuffType.Debuff)
        {
            float reduce = _actor.GetFloatStat(FloatStatType.DebuffTimeReduce, applierActor, _actor);
            lifeTime *= Mathf.Clamp01(1f - reduce);
        }
        return lifeTime;
    }

    public bool FindStatusEffect(string statusEffectId)
    {
        if (string.IsNullOrEmpty(statusEffectId))
            return false;

        List<EffectTypeBase> list;
        if (_currentStateEffectList.TryGetValue(statusEffectId.Trim(), out list) == false)
            return false;

        for (int i = 0; i < list.Count; ++i)
        {
            // An id whose instances are all destroyed counts as absent.
            if (list[i].Destroy == false)
                return true;
        }
        return false;
    }

    public bool FindStatusEffectGroup(string statusEffectGroup)
    {
        if (string.IsNullOrEmpty(statusEffectGroup))
            return false;

        StatusEffectTable table = TableManager.instance.GetTable<StatusEffectTable>();
        foreach (KeyValuePair<string, List<EffectTypeBase>> item in _currentStateEffectList)
        {
            StatusEffectDataInfo info = table != null ? table.GetStatusEffectData(item.Key) : null;
            if (info != null && info.statusEffectGroup == statusEffectGroup && FindStatusEffect(item.Key))
                return true;
        }
        return false;
    }

    public void RemoveStatusEffect(string statusEffectId)
    {
        List<EffectTypeBase> list;
        if (_currentStateEffectList.TryGetValue(statusEffectId, out list) == false)
            return;

        // The key goes first, so OnRemove and the actor's notification already see the effect
        // gone, and a repeated call returns early.
        _currentStateEffectList.Remove(statusEffectId);
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].Destroy = true;
            list[i].OnRemove();
        }

        if (_actor != null)
            _actor.OnRemoveStatusEffect();
    }

    private void RemoveStatusEffectGroup(string statusEffectGroup)
    {
        StatusEffectTable table = TableManager.instance.GetTable<StatusEffectTable>();
        if (table == null)
            return;

        List<string> keys = new List<string>(_currentStateEffectList.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            // Ids missing from the table are never removed by group.
            StatusEffectDataInfo info = table.GetStatusEffectData(keys[i]);
            if (info != null && info.statusEffectGroup == statusEffectGroup)
                RemoveStatusEffect(keys[i]);
        }
    }

    /// <summary>
    /// Removes every status effect that has an effect of type T.
    /// </summary>
    public void RemoveStatusEffectByEffectType<T>() where T : EffectTypeBase
    {
        // Ids are collected first and removed after the loop, because removing while enumerating
        // the dictionary throws.
        List<string> keys = new List<string>();
        foreach (KeyValuePair<string, List<EffectTypeBase>> item in _currentStateEffectList)
        {
            for (int i = 0; i < item.Value.Count; ++i)
            {
                if (item.Value[i] is T)
                {
                    keys.Add(item.Key);
                    break;
                }
            }
        }
        for (int i = 0; i < keys.Count; ++i)
            RemoveStatusEffect(keys[i]);
    }

    /// <summary>
    /// Removes the looping (no time limit) effects; an id limits it to that one, all removes the
    /// timed ones too.
    /// </summary>
    public void RemoveLoopEffectObject(string statusEffectId, bool all)
    {
        List<string> keys = new List<string>(_currentStateEffectList.Keys);
        for (int i = 0; i < keys.Count; ++i)
        {
            if (string.IsNullOrEmpty(statusEffectId) == false && keys[i] != statusEffectId)
                continue;

            List<EffectTypeBase> list = _currentStateEffectList[keys[i]];
            // Only the first instance decides whether an entry is looping. With an id given, all
            // removes that id whatever its time.
            if (all || (list.Count > 0 && list[0].LifeTime <= 0f))
                RemoveStatusEffect(keys[i]);
        }
    }

    public T FindEffectType<T>() where T : EffectTypeBase
    {
        foreach (KeyValuePair<string, List<EffectTypeBase>> item in _currentStateEffectList)
        {
            for (int i = 0; i < item.Value.Count; ++i)
            {
                // The first live match is returned. Dictionary order is not defined, so when
                // several exist, which one is returned is not fixed.
                T effect = item.Value[i] as T;
                if (effect != null && effect.Destroy == false)
                    return effect;
            }
        }
        return null;
    }

    public List<T> FindEffectTypes<T>() where T : EffectTypeBase
    {
        List<T> result = new List<T>();
        foreach (KeyValuePair<string, List<EffectTypeBase>> item in _currentStateEffectList)
        {
            for (int i = 0; i < item.Value.Count; ++i)
            {
                T effect = item.Value[i] as T;
                if (effect != null && effect.Destroy == false)
                    result.Add(effect);
            }
        }
        return result;
    }

    /// <summary>
    /// An int stat with its rate and the active ModifyStat effects: (base + flat) * (1 + rate +
    /// percent), rounded.
    /// </summary>
    public int GetModifiedStat(IntStatType statType, int baseValue, float rate, Actor attackerActor, Actor defenderActor)
    {
        float flat = 0f;
        float percent = 0f;
        List<ET_ModifyStat> list = FindEffectTypes<ET_ModifyStat>();
        for (int i = 0; i < list.Count; ++i)
            list[i].Collect(statType.ToString(), ref flat, ref percent);

        // Example: base 100, rate 0.1, flat 20 and percent 0.2 give 120 × 1.3 = 156.
        return Mathf.RoundToInt((baseValue + flat) * (1f + rate + percent));
    }

    /// <summary>
    /// A float stat plus the active ModifyStat effects (flat values add, rates multiply the sum).
    /// </summary>
    public float GetModifiedStat(FloatStatType statType, float baseValue, Actor attackerActor, Actor defenderActor)
    {
        float flat = 0f;
        float percent = 0f;
        List<ET_ModifyStat> list = FindEffectTypes<ET_ModifyStat>();
        for (int i = 0; i < list.Count; ++i)
            list[i].Collect(statType.ToString(), ref flat, ref percent);

        // Example: base 1.5, flat 0.5 and percent 0.1 give 2.0 × 1.1 = 2.2.
        return (baseValue + flat) * (1f + percent);
    }

    public bool IsFeverMode()
    {
        return _feverTime > 0f;
    }

    public void SetFeverTime(float feverTime)
    {
        // A shorter time never cuts the running one: with 5 seconds left, setting 3 keeps 5.
        _feverTime = Mathf.Max(_feverTime, feverTime);
    }

    public void SaveChargingElementalType(ElementalType elementalType)
    {
        _savedChargingElementalType = elementalType;
    }

    public ElementalType GetSavedChargingElementalType()
    {
        return _savedChargingElementalType;
    }

    /// <summary>
    /// Applies a status effect from the game itself (e.g. the leader's promotion effect) to every
    /// player character of the current mode.
    /// </summary>
    public static void ApplyStatusEffectForSystem(string statusEffectId)
    {
        if (string.IsNullOrEmpty(statusEffectId) || GameManager.instance == null || GameManager.instance.currentGameModeController == null)
            return;

        // Only the ALLY team is used. Each PlayerActor in it applies the effect with itself as the
        // applier.
        List<Actor> list = GameManager.instance.currentGameModeController.teamManager.GetTeamActorList((int)TeamID.ALLY);
        if (list == null)
            return;

        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] is PlayerActor)
                list[i].ApplyStatusEffect(statusEffectId, list[i]);
        }
    }
}
