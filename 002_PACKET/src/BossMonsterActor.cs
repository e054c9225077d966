/*
 * Tracks the breakable parts of a boss monster and drives their visual feedback. SetParts turns
 * each skinned mesh renderer under the controller that has a parts-table row into a PartsInfo.
 * Each part gets its own HP as a percentage of the boss's max HP, plus its bone transforms and
 * colliders. PartsInfo.AddDamage lowers part HP; when HP hits zero it counts a break and refills
 * HP from the next percentage. OnHitEffect and OnPartsBreak then recolour rim light and vertex
 * colour, and the final break also swaps materials and triggers effects, depth and AI. Update
 * fades hit flashes and blinks rim intensity every frame; the part queries all read the _partsList
 * that SetParts fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region class BossPartsData
/// <summary>
/// Per-part settings read from BossPartsTable; PartsInfo holds the changing runtime state.
/// </summary>
public class BossPartsData
{
    public int id;
    public string partsName;
    public bool isBreakable;
    public ActionKind breakAniKind;
    public string partsDropIndex;
    public string partsRewardDifficultyID2;
    public string partsRewardDifficultyID3;
    public string[] hardPartsDropIndex;			// 1(1), 2(2), 3 이상(3)
    public string partsBreakMaterialName;
    public string buffStatusEffect;
    public string debuffStatusEffect;

    public int actionDepth;
    public int executeAiID;

    public ActionKind cameraAniKind;

    public ElementalType elementalType;

    //각각의 파츠에 대한 속성에 대한 데미지 감소 렌더링
    public float defenseMagicalRatio;
    public float defensePhysicalRatio;

    public string partsNameStringId;
    /// <summary>
    /// SetParts resets this to false; IsAllBossPartsBreak uses only this flag, not breakTimes, to
    /// decide whether a part is broken.
    /// </summary>
    public bool IsBreak;

    public List<string> boneNameList = new List<string>();
    /// <summary>
    /// Part HP per break stage, as percentages of the boss's max HP. Index 0 is the starting HP and
    /// index n applies after n breaks, clamped to the last entry.
    /// </summary>
    public List<int> hpList = new List<int>();
    /// <summary>
    /// Names of other parts whose material is replaced on the final break. Each uses the name at
    /// the same index in addPartsBreakMaterialNameList, and the swap happens only when both lists
    /// are non-empty and of equal length.
    /// </summary>
    public List<string>	addPartsNameList = new List<string>();
    public List<string>	addPartsBreakMaterialNameList = new List<string>();
}
#endregion

#region class TriggerInfo (MonsterActor에서 이동)
[Serializable]
public class TriggerInfo
{
    public string triggerName;
    public BoxCollider trigger;
};
#endregion

#region class PartsInfo
/// <summary>
/// Runtime state of one boss part: its renderer, bones, colliders, HP and break count.
/// </summary>
public class PartsInfo
{
    public BossMonsterActor _actor;

    public string partsName;
    public List<Transform> boneTransformList = new List<Transform>();
    public List<Collider> colliderList = new List<Collider>();
    public SkinnedMeshRenderer meshRenderer;
    public BossPartsData partsData;
	
    /// <summary>
    /// Boss max HP captured in SetParts; part HP percentages are taken from this value.
    /// </summary>
    public int bossMaxHp;
    public int maxBreakCount;
    public int maxHp;
    public int hp;
    /// <summary>
    /// Breaks so far, counted up by AddDamage from 0 until it equals maxBreakCount.
    /// </summary>
    public int breakTimes;

    /// <summary>
    /// While set, positive damage is rejected, and IsPartsBreak(boneName) reports the part as
    /// broken.
    /// </summary>
    public bool ignoreHit;

    /// <summary>
    /// Seconds of hit flash left; OnHitEffect sets it to 0.3 and OnUpdateBossPartsHitColor counts
    /// it down through a ref.
    /// </summary>
    public float hitColorRemainTime;
    public Color currentRimColor;

    /// <summary>
    /// Returns true only when this call breaks the part. Zero or negative damage heals, is capped
    /// at GetMaxHp, and still applies while ignoreHit is set. Example: with bossMaxHp 10000 and
    /// hpList {50, 25}, the part starts at about 5000 HP. Damage taking it to 0 or below raises
    /// breakTimes to 1, sets maxHp to about 2500 and refills hp.
    /// </summary>
    public bool AddDamage(int damage)
    {
        if (ignoreHit && damage > 0)
        {
            return false;
        }

        if (partsData.isBreakable == false)
        {//일반 파츠(HP 가 없는 파츠)
            return false;
        }

        // A part that has reached its final break ignores all further damage and healing.
        if (breakTimes == maxBreakCount)
        {//브레이크 갯수를 넘어서면 더이상 데미지 처리 하지 않음
            return false;
        }

        hp -= damage;
        if (damage <= 0)
        {
            int maxHp = GetMaxHp();
            if(hp > maxHp)
            {
                hp = maxHp;
            }
        }
        if (hp > 0)
        {
            return false;
        }

        ++breakTimes;
        // breakTimes selects the next stage's percentage, clamped so extra breaks reuse the last
        // entry of hpList.
        int nHpIndex = breakTimes;
        if (nHpIndex >= partsData.hpList.Count)
        {
            nHpIndex = partsData.hpList.Count - 1;
        }

        maxHp = (int)((float)partsData.hpList[nHpIndex] * 0.01f * bossMaxHp);
        hp = GetMaxHp();
        return true;
    }

    /// <summary>
    /// Caps and HP ratios use the value adjusted by ET_ModifyPartsMaxHP for this actor, not the raw
    /// maxHp.
    /// </summary>
    public int GetMaxHp()
    {
        return ET_ModifyPartsMaxHP.ModifyValue(_actor, maxHp);
    }

}
#endregion

public class BossMonsterActor : MonsterActor
{
    public List<TriggerInfo> TriggerList = new List<TriggerInfo>();	// MonsterActor에서 번겨옴.

	#region CachedValue
    /// <summary>
    /// Shader property IDs are resolved once, so per-frame material updates do not look names up
    /// again.
    /// </summary>
    private static readonly int PROPERTYID_RIM_COLOR = Shader.PropertyToID("_RimLightColor");
    private static readonly int PROPERTYID_RIM_RANGE_BASE = Shader.PropertyToID("_RimLightRangeBase");
    private static readonly int PROPERTYID_RIM_RANGE_SHIFT = Shader.PropertyToID("_RimLightRangeShift");
    private static readonly int PROPERTYID_RIM_INTENSITY = Shader.PropertyToID("_RimLightIntensity");
    private static readonly int PROPERTYID_RIM_DIR = Shader.PropertyToID("_RimLightDirection");
    private static readonly int PROPERTYID_VERTEX_COLOR = Shader.PropertyToID("_VertexColor");
	#endregion

	/// <summary>
	/// Number of breaks that finish a part. It is loaded with both colour lists: rim colours are
	/// indexed by breakTimes and vertex colours by breakTimes - 1.
	/// </summary>
	private int _maxBreakCount;
    /// <summary>
    /// Last isTrigger value applied by SetOnPartsTrigger, kept so changes can be reported.
    /// </summary>
    private bool _partsTriggerOn;
    private List<Color> _partsBreakRimColorList = new List<Color>();
    private List<Color> _partsBreakVertexColorList = new List<Color>();
    private List<PartsInfo> _partsList = new List<PartsInfo>();

    public PartsInfo forcedBreakParts
    {
        get;
        set;
    }

    /// <summary>
    /// Each call appends new entries to _partsList. Renderers without a table row are skipped. Part
    /// HP comes from GetMaxHp at this moment, so the boss's final stats must already be in place.
    /// Only bones that are found add transforms, and only bones with a Collider add colliders and a
    /// HUD indicator.
    /// </summary>
    public void SetParts()
    {
        TableManager.instance.GetTable<BossPartsTable>().GetPartsBreakColorInfo(monsterStat.monsterId, ref _maxBreakCount, ref _partsBreakVertexColorList, ref _partsBreakRimColorList);

        List<SkinnedMeshRenderer> rendererList = GameUtility.GetComponentsInChildrenEx<SkinnedMeshRenderer>(actorController.transform);
        for (int i = 0; i < rendererList.Count; ++i)
        {
            PartsInfo partsInfo = new PartsInfo();
            partsInfo._actor = this;
            partsInfo.partsName = rendererList[i].name;
            partsInfo.meshRenderer = rendererList[i];
            partsInfo.partsData = TableManager.instance.GetTable<BossPartsTable>().GetPartsDataInfo(monsterStat.monsterId, partsInfo.partsName);
            GLog.Debug.Log(partsInfo.partsName);
            if (partsInfo.partsData == null)
            {
                continue;
            }
            partsInfo.partsData.IsBreak = false;
            partsInfo.bossMaxHp = GetMaxHp();
            partsInfo.maxBreakCount = _maxBreakCount;
            partsInfo.maxHp = partsInfo.hp = (int)((float)partsInfo.partsData.hpList[0] * 0.01f * partsInfo.bossMaxHp);

            for (int j = 0; j < partsInfo.partsData.boneNameList.Count; ++j)
            {
                Transform bone = Game3DObject.FindChildByName(partsInfo.partsData.boneNameList[j], actorController.transform);
                if (bone != null)
                {
                    partsInfo.boneTransformList.Add(bone);

                    Collider collider = bone.GetComponent<Collider>();
                    if (collider != null)
                    {
                        partsInfo.colliderList.Add(collider);
                        if (MissionClearQuestHud.instance != null)
                            MissionClearQuestHud.instance.AddMonsterPartsIndicator(partsInfo, bone);
                    }
                }
            }
            _partsList.Add(partsInfo);
        }

        //혼자만의 if 문땜에 한번 빼버림
        SetDefaultRimLight();
    }

    /// <summary>
    /// Sets isTrigger on every part collider; hidden mobs and AllCollisionTrigger force it to true.
    /// Returns true only when the applied value differs from the one applied last time.
    /// </summary>
    public bool SetOnPartsTrigger(bool setOn)
    {
        if (_partsList == null)
        {
            return false;
        }

        if (IsHideMob || AllCollisionTrigger)
        {
            setOn = true;
        }

        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].colliderList == null)
            {
                continue;
            }
            for (int j = 0; j < _partsList[i].colliderList.Count; ++j)
            {
                if (_partsList[i].colliderList[j] != null)
                {
                    _partsList[i].colliderList[j].isTrigger = setOn;
                }
            }
        }
        if (_partsTriggerOn != setOn)
        {
            _partsTriggerOn = setOn;
            return true;
        }
        return false;
    }

	#region OptionLight  파츠가 파괴되었을 때, 파츠에 림라이트 효과를 부여하는 방식을 컨트롤
    /// <summary>
    /// Rim shift set by the default rim light; the hit flash lerps from 4 back to this value, and
    /// it stays 0 if no environment was applied.
    /// </summary>
    float _defaultRimShift;

    /// <summary>
    /// Needs the mission clear quest controller and its environment; otherwise materials keep their
    /// own rim settings.
    /// </summary>
    void SetDefaultRimLight()
    {
        if (_missionClearQuestModeController != null)
        {
            EnvironmentScript env = _missionClearQuestModeController.environment;
            if (env != null)
            {
                EnvironmentScript.EnvironmentInfo environmentInfo = env.m_stageEnvironment;
                for (int i = 0; i < _partsList.Count; i++)
                {
                    ChangeRimLight(_partsList[i].meshRenderer, environmentInfo.CreatureRimLightColor, environmentInfo.CreatureRimLightRange, environmentInfo.CreatureRimLightIntensity, environmentInfo.CreatureRimLightDirection, true);
                    _partsList[i].currentRimColor = environmentInfo.CreatureRimLightColor;
                }
            }
        }
    }

    /// <summary>
    /// Range is turned into base = 1 / range and shift = 1 - base; for example, range 4 gives base
    /// 0.25 and shift 0.75. Renderer.materials gives this renderer its own material instances, so
    /// other renderers that share the asset are not changed.
    /// </summary>
    void ChangeRimLight(Renderer rendererToChange, Color rimcolor, float range, float intensity, Vector3 dir, bool defaultSet)
    {
        if (rendererToChange.materials == null)
        {
            return;
        }

        for (int i = 0; i < rendererToChange.materials.Length; ++i)
        {
            rendererToChange.materials[i].SetColor(PROPERTYID_RIM_COLOR, rimcolor);

            float base_value = 1f / range;
            float shift_value = 1f - base_value;

            rendererToChange.materials[i].SetFloat(PROPERTYID_RIM_RANGE_BASE, base_value);
            rendererToChange.materials[i].SetFloat(PROPERTYID_RIM_RANGE_SHIFT, shift_value);
            rendererToChange.materials[i].SetFloat(PROPERTYID_RIM_INTENSITY, intensity);
            Vector3 cd = dir;
            rendererToChange.materials[i].SetVector(PROPERTYID_RIM_DIR, dir);
            if (defaultSet)
            {
                _defaultRimShift = shift_value;
            }
        }
    }

    void ChangeRimLight(Renderer rendererToChange, Color rimcolor)
    {
        if (rendererToChange.materials == null)
        {
            return;
        }

        for (int i = 0; i < rendererToChange.materials.Length; ++i)
        {
            rendererToChange.materials[i].SetColor(PROPERTYID_RIM_COLOR, rimcolor);
        }
    }

    void ChangeRimDirection(Renderer rendererToChange, Vector3 inDirection)
    {
        if (rendererToChange.materials == null)
        {
            return;
        }

        for (int i = 0; i < rendererToChange.materials.Length; ++i)
        {
            rendererToChange.materials[i].SetVector(PROPERTYID_RIM_DIR, inDirection);
        }
    }

    /// <summary>
    /// Every hit starts a 0.3 s flash. Breakable parts that have not broken yet also get the first
    /// rim colour, the hit rim direction, and a vertex colour lerped from a fixed tint toward white
    /// by the HP ratio. At half HP the colour sits halfway between the two.
    /// </summary>
    public void OnHitEffect(PartsInfo partsInfo)
    {
        partsInfo.hitColorRemainTime = 0.3f;

        if (!partsInfo.partsData.isBreakable)
        {
            return;
        }

        if (partsInfo.breakTimes == 0)
        {
            ChangeRimLight(partsInfo.meshRenderer, _partsBreakRimColorList[0]);
            partsInfo.currentRimColor = _partsBreakRimColorList[0];
            ChangeRimDirection(partsInfo.meshRenderer, HitActionProperty.BossPartsRimLightDirection);
            float ratio = (float)partsInfo.hp / (float)partsInfo.GetMaxHp();
            for (int i = 0; i < partsInfo.meshRenderer.materials.Length; ++i)
            {
                Color colorToChange = Color.Lerp(new Color(150.0f / 255.0f, 75.0f / 255.0f, 75.0f / 255.0f), Color.white, ratio);
                partsInfo.meshRenderer.materials[i].SetColor(PROPERTYID_VERTEX_COLOR, colorToChange);
            }
        }
    }

    /// <summary>
    /// Expects breakTimes to be already increased by AddDamage. Before the final break, the first
    /// of three breaks uses vertex colour index 0 and rim colour index 1. On the final break, the
    /// break material is loaded, linked parts are swapped, the debuff is applied, action depth
    /// changes unless it is -1, and a positive executeAiID is queued on the AI.
    /// </summary>
    public void OnPartsBreak(PartsInfo partsInfo)
    {
        if (partsInfo.meshRenderer == null)
        {
            return;
        }
        if (partsInfo.breakTimes < _maxBreakCount)
        {
            for (int i = 0; i < partsInfo.meshRenderer.materials.Length; ++i)
            {
                partsInfo.meshRenderer.materials[i].SetColor(PROPERTYID_VERTEX_COLOR, _partsBreakVertexColorList[partsInfo.breakTimes - 1]);
                ChangeRimLight(partsInfo.meshRenderer, _partsBreakRimColorList[partsInfo.breakTimes]);
                partsInfo.currentRimColor = _partsBreakRimColorList[partsInfo.breakTimes];
                ChangeRimDirection(partsInfo.meshRenderer, HitActionProperty.BossPartsRimLightDirection);
            }
        }

        // Runs once per part, because AddDamage stops counting breaks at maxBreakCount.
        if (partsInfo.breakTimes == _maxBreakCount)
        {
            if (string.IsNullOrEmpty(partsInfo.partsData.partsBreakMaterialName) == false)
            {
                string path = string.Format("PartsBreakMaterials/{0}", partsInfo.partsData.partsBreakMaterialName);
                if (GameManager.instance.useBundleMonster)
                {
                    Material tempMaterial = ABDownloader.Instance.GetLoadedAsset<Material>(path, false);
                    partsInfo.meshRenderer.material = tempMaterial;
                }
                else
                {
                    partsInfo.meshRenderer.material = jRes.LoadData<Material>(path);
                }
            }

            if (partsInfo.partsData.addPartsNameList.Count > 0 && partsInfo.partsData.addPartsNameList.Count == partsInfo.partsData.addPartsBreakMaterialNameList.Count)
            {
                for (int i = 0; i < partsInfo.partsData.addPartsNameList.Count; ++i)
                {
                    string breakPartsName = partsInfo.partsData.addPartsNameList[i];
                    string breakPartsMaterialName = partsInfo.partsData.addPartsBreakMaterialNameList[i];

                    var foundPartsInfo = GetPartsInfoByName(breakPartsName);

                    // A linked part name that matches no part is logged and then skipped by the
                    // next check.
                    if (foundPartsInfo == null)
                    {
                        GLog.Debug.LogError("[" + monsterStat.monsterId + "]  PartsName :: [" + breakPartsName +
                                            "] 해당 몬스터와 맞지 않는 파츠네임이 설정되었다.");
                    }

                    if ( foundPartsInfo != null && string.IsNullOrEmpty(breakPartsMaterialName) == false)
                    {
                        string path = string.Format("PartsBreakMaterials/{0}", breakPartsMaterialName);
                        if (GameManager.instance.useBundleMonster)
                        {
                            Material tempMaterial = ABDownloader.Instance.GetLoadedAsset<Material>(path, false);
                            foundPartsInfo.meshRenderer.material = tempMaterial;
                        }
                        else
                        {
                            foundPartsInfo.meshRenderer.material = jRes.LoadData<Material>(path);
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(partsInfo.partsData.debuffStatusEffect) == false)
            {
                ApplyStatusEffect(partsInfo.partsData.debuffStatusEffect, this);
            }

            if (partsInfo.partsData.actionDepth != -1)
            {
                actorController.actionDepth = partsInfo.partsData.actionDepth;
            }

            if (partsInfo.partsData.executeAiID > 0)
            {
                actorAi.ReservationExecute(partsInfo.partsData.executeAiID);
            }
        }
    }
	#endregion
	#region Update
    /// <summary>
    /// The base actor update runs first, then the per-part visuals for this frame.
    /// </summary>
    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

		OnUpdateBossParts(deltaTime);
    }

    private void OnUpdateBossParts(float deltaTime)
    {
        for (int i = 0; i < _partsList.Count; ++i)
        {
            OnUpdateBossPartsHitColor(_partsList[i].meshRenderer, ref _partsList[i].hitColorRemainTime, _partsList[i].currentRimColor);

            if (_partsList[i].partsData.isBreakable)
            {
                float ratio = ((float)_partsList[i].hp / (float)_partsList[i].GetMaxHp());
                OnUpdateBossPartsBreakColor(_partsList[i].meshRenderer, _partsList[i].breakTimes, _maxBreakCount, ratio);
            }
        }
    }

    /// <summary>
    /// While a part is damaged but not finally broken, rim intensity blinks between the environment
    /// intensity and 2.8. The sine period is 2 * fProgress seconds, and fProgress runs from 0.08 at
    /// 0 HP to 1.2 near full HP, so blinking speeds up as HP falls. For example, ratio 0.5 gives
    /// fProgress of about 0.64 and a period of about 1.28 s.
    /// </summary>
    private void OnUpdateBossPartsBreakColor(Renderer rendererToUpdate, int breakTimes, int maxBreakCount, float ratio)
    {
        if (_missionClearQuestModeController != null)
        {
            EnvironmentScript env = _missionClearQuestModeController.environment;


            if (breakTimes < maxBreakCount && ratio < 0.9999f)
            {
                float fProgress = (ratio / 0.9999f) * 1.12f + 0.08f;

                var rimColorBlinkScalar = (Mathf.Sin((Time.time * Mathf.PI) / fProgress) + 1f) * 0.5f;

                if (env && env.m_stageEnvironment != null)
                {
                    float rimIntensity_new = Mathf.Lerp(env.m_stageEnvironment.CreatureRimLightIntensity, 2.8f, rimColorBlinkScalar);
                    for (int i = 0; i < rendererToUpdate.materials.Length; ++i)
                    {
                        rendererToUpdate.materials[i].SetFloat(PROPERTYID_RIM_INTENSITY, rimIntensity_new);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts down with the 3D camera's deltaTime and lerps rim shift from 4 back to the default.
    /// The flash colour is held while more than 0.1 s remains, then fades to currentRimColor; at
    /// 0.05 s left it is halfway. The pass that reaches 0 writes the default shift and rim colour
    /// back.
    /// </summary>
    private void OnUpdateBossPartsHitColor(Renderer rendererToUpdate, ref float remainingTime, Color currentRimColor)
    {
        if (CameraController.camera3d == null)
        {
            return;
        }

        if (rendererToUpdate == null)
        {
            return;
        }
        
        if (rendererToUpdate.materials == null)
        {
            return;
        }

        if (remainingTime > 0)
        {
            remainingTime -= CameraController.camera3d.deltaTime;

            if (remainingTime < 0)
            {
                remainingTime = 0;
            }

            float ratio = remainingTime / 0.3f;
            float shift = Mathf.Lerp(_defaultRimShift, 4.0f, ratio);
            int i = 0;
            for (i = 0; i < rendererToUpdate.materials.Length; ++i)
            {
                rendererToUpdate.materials[i].SetFloat(PROPERTYID_RIM_RANGE_SHIFT, shift);
            }

            if (remainingTime > 0.1f)
            {
                ratio = 1.0f;
            }
            else
            {
                ratio = remainingTime / 0.1f;
            }

            Color rimColor = Color.Lerp(currentRimColor, HitActionProperty.HitFlashColor, ratio);
            for (i = 0; i < rendererToUpdate.materials.Length; ++i)
            {
                rendererToUpdate.materials[i].SetColor(PROPERTYID_RIM_COLOR, rimColor);
            }
        }
    }
    #endregion

    // Value's Interface
    #region GetPartsCount
    public int GetPartsCount()
    {
		return _partsList.Count;
    }
    #endregion

    #region GetPartsInfoByIndex
    /// <summary>
    /// Returns null when the index is past the end of the list.
    /// </summary>
    public PartsInfo GetPartsInfoByIndex(int index)
    {
        if (index >= _partsList.Count)
        {
            return null;
        }
        
        return _partsList[index];
    }
    #endregion

    #region GetPartsInfoByPartsID
    public PartsInfo GetPartsInfoByPartsID(int id)
    {
        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].partsData.id == id)
            {
                return _partsList[i];
            }
        }

        return null;
    }
    #endregion

    #region GetPartsInfoByName
    /// <summary>
    /// Matches the renderer name recorded in SetParts and returns the first match, or null if none
    /// matches.
    /// </summary>
    public PartsInfo GetPartsInfoByName(string partName)
    {
        return _partsList.Find(x => x.partsName == partName);
    }
    #endregion

    #region GetPartsBreakCount
    /// <summary>
    /// Counts breakable parts whose breakTimes has reached their maxBreakCount.
    /// </summary>
    public int GetPartsBreakCount()
    {
        int nCount = 0;

        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].partsData.isBreakable && _partsList[i].breakTimes == _partsList[i].maxBreakCount)
            {
                ++nCount;
            }
        }
        return nCount;
    }
    #endregion

    #region ShowPartsBreakingEffect
    /// <summary>
    /// Spawns three homing effects at startPosition aimed at target. Each starts in a random
    /// direction from insideUnitCircle, with y flipped so it never points downward. Each receives
    /// OnFinishBreakingEffect as its callback, which spawns an absorb effect removed after 5 s.
    /// </summary>
    public void ShowPartsBreakingEffect(Transform target,Vector3 startPosition)
    {
        for (int i = 0; i < 3; ++i)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(jRes.LoadData_FX<GameObject>("FX/FX_Prefab/test/ball"));
            HomingEffect h = go.AddComponent<HomingEffect>();
            Vector3 dir = UnityEngine.Random.insideUnitCircle;
            if (dir.y < 0)
            {
                dir.y = -dir.y;
            }
            go.transform.position = startPosition;
            h.Init(target, startPosition, dir, 10f, 40, OnFinishBreakingEffect);
        }
    }

    private void OnFinishBreakingEffect(Vector3 endPosition)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(jRes.LoadData_FX<GameObject>("FX/FX_Prefab/test/ball_absorb"));
        go.transform.position = endPosition;
        go.AddComponent<DestroyAfterTime>().lifetime = 5;
    }
    #endregion

    #region IsPartsBreak
    public bool IsPartsBreak(int partsId)
    {
        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].partsData.id == partsId)
            {
                if (_partsList[i].partsData.isBreakable && _partsList[i].breakTimes == _partsList[i].maxBreakCount)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// True if any part whose bone list contains the name is ignoring hits or fully broken.
    /// </summary>
    public bool IsPartsBreak(string boneName)
    {
        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].partsData.boneNameList.Contains(boneName))
            {
                if (_partsList[i].ignoreHit)
                {
                    return true;
                }
                if (_partsList[i].partsData.isBreakable && _partsList[i].breakTimes == _partsList[i].maxBreakCount)
                {
                    return true;
                }
            }
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Parts that cannot break are ignored. Returns false when there are no breakable parts, or
    /// when any breakable part lacks IsBreak.
    /// </summary>
    public bool IsAllBossPartsBreak()
    {
        bool anyBreakable = false;

        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].partsData.isBreakable == false)
            {
                continue;
            }
            if (_partsList[i].partsData.IsBreak)
            {
                anyBreakable = true;
            }
            else
            {
                return false;
            }
        }

        return anyBreakable;
    }

    /// <summary>
    /// Only the first part whose table name matches is changed. When it starts ignoring hits while
    /// the camera is locked onto one of its bones, the lock-on is cleared.
    /// </summary>
    public void SetIgnoreHitParts(string partsName, bool ignore)
    {
        for (int i = 0; i < _partsList.Count; ++i)
        {
            if (_partsList[i].partsData.partsName == partsName)
            {
                _partsList[i].ignoreHit = ignore;
                if (ignore && CameraController.camera3d.isLockOn
                    && _partsList[i].partsData.boneNameList.Contains(CameraController.camera3d.lockOnObject.name))
                {
                    CameraController.camera3d.SetLockOn(actorController, null);
                }
                break;
            }
        }
    }

    #region CreateSimulationBossMonster

    /// <summary>
    /// Returns null when the spawned actor is not a BossMonsterActor. Otherwise the actor is set to
    /// SIMULATE with its AI deactivated, activated, reused and added to the given team.
    /// </summary>
    public static BossMonsterActor CreateSimulationBossMonster(int teamId, string monsterId, int inLevel, bool activeAi, string customAi, string customAni, TriggerType triggerType = TriggerType.NONE)
    {
        var actor = MonsterSpawnManager.instance.SpawnMonster_Simulation(monsterId, inLevel, customAi, customAni) as BossMonsterActor;

        if (actor == null)
        {
            return null;
        }

        actor.monsterId = monsterId;
        actor.controllerType = CharacterControllerType.SIMULATE;
        actor.triggerType = triggerType;
        actor.dontDestroyOnLoad = false;

        actor.actorAi.DeactiveAI(true);

        actor.actorController.gameObject.SetActive(true);
        actor.ReuseAgain();
        GameManager.instance.currentGameModeController.teamManager.AddActor(teamId, actor);
        return actor;
    }
    #endregion
}
