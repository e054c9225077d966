/*
 * Keeps instances of effect prefabs keyed by resource path and hands out one whose ActorEffect is
 * not active and enabled, creating a new instance when none is free. New instances are parented
 * under the 3D camera's effect list and given an ActorEffect component. PreLoadEffect fills one
 * fixed path with five instances ahead of time.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorEffectPool
{
    Dictionary<string, List<ActorEffect>> _effectPool = new Dictionary<string, List<ActorEffect>>();

    public ActorEffectPool()
    {
    }

    public void PreLoadEffect()
    {
        string resourcePath = "FX/FX_Prefab/Player/Archer/pc_archer_dash_01";
        GameObject effectRes = jRes.LoadData_FX<GameObject>(resourcePath);
        if(effectRes)
        {
            GameObject go = null;
            List<ActorEffect> effectList = new List<ActorEffect>();
            // Dictionary.Add throws if this path is already pooled, so PreLoadEffect can run only
            // once per pool, or again after DeleteAllPools.
            _effectPool.Add(resourcePath, effectList);

            for (int i = 0; i < 5; i++)
            {
                go = (GameObject)Object.Instantiate(effectRes);
                go.transform.parent = CameraController.camera3d.m_EffectList;
                ActorEffect component = go.AddComponent<ActorEffect>();
                if (component && _effectPool.ContainsKey(resourcePath))
                {
                    _effectPool[resourcePath].Add(component);
                }
            }
        }
    }

    public ActorEffect GetEffectObject(string inName)
    {
        //잘못 들어오는경우 이펙트를 새로 만들어준다.
        bool bNewEffect = true;
        // When the path is known but every instance is busy, the new instance is created with
        // bNewEffect false and is not added to the list; only the first instance of an unknown
        // path starts a list.
        if (_effectPool.ContainsKey(inName))
        {
            bNewEffect = false;
            for (int i = 0; i < _effectPool[inName].Count; i++)
            {
                if (_effectPool[inName][i].isActiveAndEnabled == false)
                {
                    return _effectPool[inName][i];
                }
            }
        }

        return CreateActorEffect(inName, bNewEffect);
    }

    ActorEffect CreateActorEffect(string inName, bool bNewEffect)
    {
        ActorEffect component = null;

        GameObject effectRes = Resources.Load(inName) as GameObject;
        if (effectRes)
        {
            GameObject effect = (GameObject)Object.Instantiate(effectRes);
            if (effect == null)
                return null;

            effect.transform.parent = CameraController.camera3d.m_EffectList;
            component = effect.AddComponent<ActorEffect>();

            if (bNewEffect == true)
            {
                List<ActorEffect> effectList = new List<ActorEffect>();
                _effectPool.Add(inName, effectList);
                _effectPool[inName].Add(component);
            }
        }

        return component;
    }

    public void DeleteAllPools()
    {
        // Drops only the references; instances already created remain in the scene.
        _effectPool.Clear();
    }
}
