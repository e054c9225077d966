/*
 * Keeps a pool of monster GameObjects for reuse. Callers register spawn data per monster id with
 * AddSpawnNPCData, and DefaultCreate then pre-creates the registered counts as inactive objects.
 * SpawnMonster later hands out a ready pooled actor with the same monster id, or creates one when
 * none is free. Each object created through CreateMonster is added to m_NpcList, which Reset and
 * ClearMonsterPool destroy and empty.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtevik;

public class MonsterSpawnManager : MonoBehaviour
{
	private static MonsterSpawnManager s_instance;
	private List<GameObject> m_NpcList = new List<GameObject>();

	/// <summary>
	/// Holds a spawn code of the form id;level;ai;animation and the number of objects still to
	/// pre-create. DefaultCreate lowers m_NpcCount on the shared instance, so one call uses up the
	/// dictionary's counts.
	/// </summary>
	private class NpcIndexCountPair
	{
		public string m_NpcCode;
		public int m_NpcCount;
	};

    //Dictionary<monsterKey, spawnCountPair>
    Dictionary<string, NpcIndexCountPair> m_NpcIndexDict = new Dictionary<string, NpcIndexCountPair>();

	public static MonsterSpawnManager instance
	{
		get
		{
			return s_instance;
		}
	}

	private void Awake()
	{
		s_instance = this;
	}

	private void Start()
	{

	}

	private void OnDestroy()
	{
		s_instance = null;

		Reset();
	}

	/// <summary>
	/// Returns b minus a, so Array.Sort orders the pairs from the largest count to the smallest;
	/// counts 1, 3, 2 sort to 3, 2, 1.
	/// </summary>
	private int CompareIndexDescendng(NpcIndexCountPair a, NpcIndexCountPair b)
	{
		return b.m_NpcCount - a.m_NpcCount;
	}

    // recharing monster between zone after loading completed in nest game.
	public void DefaultCreate()
	{
		if (m_NpcIndexDict.Count == 0)
			return;

		int length = 0;

        foreach (KeyValuePair<string, NpcIndexCountPair> kvPair in m_NpcIndexDict)
        {
            if(kvPair.Value.m_NpcCount > 0)
                length++;
        }

        // Only entries with a count left go in, so entries an earlier call brought to zero are
        // skipped.
        NpcIndexCountPair[] TempArr = new NpcIndexCountPair[length];

        int i = 0;
        foreach (KeyValuePair<string, NpcIndexCountPair> kvPair in m_NpcIndexDict)
        {
            if (kvPair.Value.m_NpcCount != 0)
            {
                TempArr[i++] = kvPair.Value;
            }
        }

		if (TempArr.Length == 0)
			return;

		System.Array.Sort(TempArr, CompareIndexDescendng);

		// Walks the sorted array from its end, so the smallest count comes first, and wraps around
		// to create one object per entry per pass. With counts A=3 and B=1 the order is B, A, A,
		// A: length_sorted drops to 1 after B and to 0 when A runs out, which ends the loop.
		int index = TempArr.Length - 1;
		int j = 0, length_sorted = TempArr.Length;

		while(true)
		{
			if(TempArr[index].m_NpcCount > 0)
			{
				j++;

				string[] strArr = TempArr[index].m_NpcCode.Split(';');

				string monsterId = strArr[0];
				int monsterLevel = int.Parse(strArr[1]);
				string customAi = strArr.Length <= 2 ? string.Empty : strArr[2];
				string customAnimation = strArr.Length <= 3 ? string.Empty : strArr[3];
				
				GameObject go = CreateMonster(monsterId, monsterLevel, customAi, customAnimation);
				// A failed creation still uses up one count but skips the index step, so the same
				// entry is tried again until its count runs out.
				if(go == null)
				{
					TempArr[index].m_NpcCount -= 1;
					if(TempArr[index].m_NpcCount <= 0)
						length_sorted--;
                    if (length_sorted <= 0)
                        break;
					else
						continue;
				}

				// Pre-created objects are parked at Vector3.one and deactivated until SpawnMonster
				// reuses them.
				go.transform.position = Vector3.one;
				go.SetActive(false);

				TempArr[index].m_NpcCount -= 1;
				if(TempArr[index].m_NpcCount <= 0)
					length_sorted--;
			
				if(length_sorted <= 0)
					break;
			}

			index--;
			if(index < 0)
				index = TempArr.Length - 1;
		}
	}

	/// <summary>
	/// Null entries, such as objects Unity has already destroyed, are skipped.
	/// </summary>
	public void Reset()
	{
		m_NpcIndexDict.Clear();

		foreach (GameObject go in m_NpcList)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}

		m_NpcList.Clear();
	}

    public void ClearMonsterPool()
    {
        // Before the pool is destroyed, inactive pooled monsters are removed from the quest HUD's
        // HP display.
        if (MissionClearQuestHud.instance != null)
        {
            foreach(GameObject go in m_NpcList)
            {
                MonsterActor monsterActor = GetMonsterActorOfGameObject(go);

                if (monsterActor != null && !monsterActor.transform.gameObject.activeSelf)
                {
                    MissionClearQuestHud.instance.RemoveMonsterHp(monsterActor);
                }
            }
        }

        Reset();
    }

    public void AddSpawnNPCData(string monsterId, int level, string customAi, string customAnimation, int count)
	{
		// The code keeps level, AI and animation, but the dictionary key is only the monster id.
		// The first registration for an id fixes those values, and later calls can only raise its
		// count: counts 2, then 5, then 3 leave 5.
		string key = string.Format("{0};{1};{2};{3}", monsterId, level, customAi, customAnimation);

        string monsterKey = string.Format("{0}", monsterId);
        if (!m_NpcIndexDict.ContainsKey(monsterKey))
        {
            NpcIndexCountPair element = new NpcIndexCountPair();
            element.m_NpcCode = key;
            element.m_NpcCount = count;

            m_NpcIndexDict.Add(monsterKey, element);
        }
        else
        {
            if (count > m_NpcIndexDict[monsterKey].m_NpcCount)
                m_NpcIndexDict[monsterKey].m_NpcCount = count;
        }
	}

    private GameObject CreateMonster(string monsterId, int monsterLevel, string customAi, string customAnimation)
    {
        GameObject go = null;

        MonsterActor npcActor = MonsterActor.CreatePool(monsterId, monsterLevel, customAi, customAnimation);
        if (npcActor == null)
        {
            return null;
        }

        if (npcActor.actorController != null)
        {
            go = npcActor.actorController.gameObject;
        }
        else
        {
            GLog.Debug.LogError("ERROR in CreateNPC: couldn't create! MonsterID = " + monsterId);
            return null;
        }

        m_NpcList.Add(go);

        return go;
    }
	

    /// <summary>
    /// Only the monster ids decide a match; the level, AI and animation arguments don't affect the
    /// result.
    /// </summary>
    public static bool CheckForReusing(string a_monsterId, int a_level, string a_custmAi, string a_customAnimation,
        string b_monsterId, int b_level, string b_custmAi, string b_customAnimation)
    {
        if (a_monsterId == b_monsterId)
        {
            return true;
        }

        return false;
    }
    
	public MonsterActor SpawnMonster(string monsterId, int level, string customAi, string customAnimation)
	{
		GameObject go = null;

		bool regenMonster = true;
		
        // Takes the first pooled actor that reports IsReadyToReuse and has the same monster id;
        // otherwise a new object is created and added, so the pool grows on demand.
        for (int i = 0; i < m_NpcList.Count; i++)
		{
			MonsterActor mActor = GetMonsterActorOfGameObject(m_NpcList[i]);
			if(mActor == null)
				continue;

			if(!mActor.IsReadyToReuse())
				continue;

			if(!CheckForReusing(mActor.monsterStat.monsterId, mActor.monsterStat.monsterLevel, mActor.GetCustomAi(), mActor.monsterCustomAnimation,
				monsterId, level, customAi, customAnimation))
				continue;

            go = m_NpcList[i];

            regenMonster = false;

            break;
        }


        if (regenMonster)
        {
            go = CreateMonster(monsterId, level, customAi, customAnimation);
        }

        if(go != null)
            return GetMonsterActorOfGameObject(go);

        return null;
	}

    public MonsterActor SpawnMonster_Simulation(string monsterId, int level, string customAi, string customAnimation)
    {
        MonsterActor monsterActor = SpawnMonster(monsterId, level, customAi, customAnimation);
        
        return monsterActor;
    }
    
    MonsterActor GetMonsterActorOfGameObject(GameObject go)
    {
        if (go == null)
            return null;

        ActorController acon = go.GetComponent<ActorController>();
        MonsterActor mactor = acon.actor as MonsterActor;

        return mactor;
    }

	/// <summary>
	/// Only the list reference goes; the object isn't destroyed, and Reset will no longer destroy
	/// it either.
	/// </summary>
	public void RemoveFromPool(GameObject go)
	{
		int index = m_NpcList.IndexOf(go);
		if(index >= 0)
			m_NpcList.RemoveAt(index);
	}
}
