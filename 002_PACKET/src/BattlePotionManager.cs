using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The two potion slots taken into battle: counts, use and cool time. A potion heals the
/// controlled character by a share of its max HP.
/// </summary>
public class BattlePotionManager
{
    private const int SLOT_COUNT = 2;
    private const float COOL_TIME = 10f;
    private const float HEAL_RATE = 0.3f;

    private readonly List<ItemData> _itemDataList = new List<ItemData>();
    private readonly int[] _itemCount = new int[SLOT_COUNT];
    private readonly float[] _coolTime = new float[SLOT_COUNT];

    public List<ItemData> itemDataList
    {
        get { return _itemDataList; }
    }

    /// <summary>
    /// Sets the slots; a null item leaves its slot empty.
    /// </summary>
    public void InitializeBattlePotion(ItemData first, ItemData second)
    {
        _itemDataList.Clear();
        ItemData[] items = { first, second };
        for (int i = 0; i < SLOT_COUNT; ++i)
        {
            _coolTime[i] = 0f;
            _itemCount[i] = 0;
            if (items[i] == null)
                continue;
            _itemDataList.Add(items[i]);
            _itemCount[_itemDataList.Count - 1] = items[i].itemCount;
        }
    }

    public int GetItemCount(int slot)
    {
        if (slot < 0 || slot >= _itemDataList.Count)
            return 0;
        return _itemCount[slot];
    }

    public bool IsCoolTime(int slot)
    {
        return GetCoolTime(slot) > 0f;
    }

    public float GetCoolTime(int slot)
    {
        if (slot < 0 || slot >= SLOT_COUNT)
            return 0f;
        return _coolTime[slot];
    }

    public float GetCoolTimeRatio(int slot)
    {
        return Mathf.Clamp01(GetCoolTime(slot) / COOL_TIME);
    }

    /// <summary>
    /// Uses one potion of the slot; false when empty, cooling down or nobody to heal.
    /// </summary>
    public bool UseItem(int slot)
    {
        if (GetItemCount(slot) <= 0 || IsCoolTime(slot))
            return false;

        if (GameManager.instance == null || GameManager.instance.currentGameModeController == null)
            return false;

        PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        if (player == null || player.dead)
            return false;

        player.AddHp(Mathf.Max(1, (int)(player.GetMaxHp() * HEAL_RATE)));
        _itemCount[slot]--;
        _coolTime[slot] = COOL_TIME;
        return true;
    }

    public void Update(float deltaTime)
    {
        for (int i = 0; i < SLOT_COUNT; ++i)
        {
            if (_coolTime[i] > 0f)
                _coolTime[i] = Mathf.Max(0f, _coolTime[i] - deltaTime);
        }
    }
}
