using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One effect type of an applied status effect (a row of the EffectTypeData table). Its class is
/// the row's Effect_Type with an "ET_" prefix ("Freeze" or "ET_Freeze"); parameter holds the row's
/// parameters in order. LifeTime is the status effect's duration in seconds (0 or less: until
/// removed), InitializeTime the game time it started.
/// </summary>
public abstract class EffectTypeBase
{
    public string statusEffectId = string.Empty;
    public string effectTypeId = string.Empty;
    public List<string> parameter = new List<string>();

    public ActorStatusEffect owner;
    public Actor applier;

    public float InitializeTime;
    public float LifeTime;
    public float ElapsedTime;
    public bool Destroy;

    public Actor actor
    {
        get { return owner != null ? owner.actor : null; }
    }

    public bool IsExpired
    {
        get { return LifeTime > 0f && ElapsedTime >= LifeTime; }
    }

    public virtual void OnApply()
    {
    }

    public virtual void OnUpdate(float deltaTime)
    {
    }

    public virtual void OnRemove()
    {
    }

    /// <summary>
    /// Ends this effect; the owner drops it on its next update.
    /// </summary>
    public void Finish()
    {
        Destroy = true;
    }

    protected string GetStringParam(int index, string defaultValue = "")
    {
        return index < parameter.Count && parameter[index] != null ? parameter[index].Trim() : defaultValue;
    }

    protected float GetFloatParam(int index, float defaultValue = 0f)
    {
        float value;
        if (index < parameter.Count && float.TryParse(parameter[index], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
            return value;
        return defaultValue;
    }

    protected int GetIntParam(int index, int defaultValue = 0)
    {
        return Mathf.RoundToInt(GetFloatParam(index, defaultValue));
    }

    protected bool GetBoolParam(int index, bool defaultValue = false)
    {
        string text = GetStringParam(index);
        if (text.Length == 0)
            return defaultValue;
        return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The first live effect of type T on the actor, or null.
    /// </summary>
    public static T Find<T>(Actor target) where T : EffectTypeBase
    {
        if (target == null || target.statusEffect == null)
            return null;
        return target.statusEffect.FindEffectType<T>();
    }

    public static List<T> FindAll<T>(Actor target) where T : EffectTypeBase
    {
        if (target == null || target.statusEffect == null)
            return new List<T>();
        return target.statusEffect.FindEffectTypes<T>();
    }

    /// <summary>
    /// Once a value of the actor falls to parameter 0 of its maximum (a rate), each of its effects of type T ends
    /// and applies the status effect in its parameter 1.
    /// </summary>
    protected static void ProcessByRatio<T>(Actor actor, int value, int maxValue) where T : EffectTypeBase
    {
        if (maxValue <= 0)
            return;

        float ratio = (float)value / maxValue;
        var list = FindAll<T>(actor);
        for (int i = 0; i < list.Count; ++i)
        {
            if (ratio > list[i].GetFloatParam(0, 0.5f))
                continue;

            string next = list[i].GetStringParam(1);
            list[i].owner.RemoveStatusEffect(list[i].statusEffectId);
            if (next.Length > 0)
                actor.ApplyStatusEffect(next, actor);
        }
    }

    public static EffectTypeBase Create(string effectType)
    {
        if (string.IsNullOrEmpty(effectType))
            return null;

        string name = effectType.Trim();
        if (name.StartsWith("ET_") == false)
            name = "ET_" + name;
        Type type = Type.GetType(name);
        if (type == null || typeof(EffectTypeBase).IsAssignableFrom(type) == false || type.IsAbstract)
            return null;
        return (EffectTypeBase)Activator.CreateInstance(type);
    }
}
