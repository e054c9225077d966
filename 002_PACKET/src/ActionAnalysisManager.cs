using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records what happens in a mission for the clear report (best combo, knockdowns, part breaks,
/// revives, items, party size) and collects request-job progress to send when the mission ends.
/// </summary>
public class ActionAnalysisManager
{
    public enum eBattleRecordType
    {
        Combo,
        Knockdown,
        Parts_Break,
        PartyCount,
        Revive_Character,
        UseItem,
        Kill,
        Damaged
    }

    public enum eActionEvent
    {
        Damage,
        Destroy,
        Kill_Normal,
        Kill_Boss,
        SuperArmorBreak
    }

    // Seconds without a hit before the combo ends.
    private const float COMBO_KEEP_TIME = 2.0f;

    private readonly Dictionary<eBattleRecordType, float> _records = new Dictionary<eBattleRecordType, float>();
    private readonly List<JsonRequestJobUpdate> _requestJobList = new List<JsonRequestJobUpdate>();
    private int _combo;
    private float _comboTime;

    private void Add(eBattleRecordType type, float value)
    {
        float current;
        _records.TryGetValue(type, out current);
        _records[type] = current + value;
    }

    public int GetBattleRecordCount(eBattleRecordType type)
    {
        float value;
        _records.TryGetValue(type, out value);
        return Mathf.RoundToInt(value);
    }

    /// <summary>
    /// PartyCount is set; every other record adds the value.
    /// </summary>
    public void OnEvent(eBattleRecordType type, float value)
    {
        if (type == eBattleRecordType.PartyCount)
            _records[type] = value;
        else
            Add(type, value);
    }

    /// <summary>
    /// An event caused by (or, for Damage, suffered by) a player character; broadcast marks one
    /// that came from another nest member.
    /// </summary>
    public void OnEvent(eActionEvent actionEvent, PlayerActor player, bool broadcast = true)
    {
        if (player == null)
            return;

        switch (actionEvent)
        {
            case eActionEvent.Damage:
                Add(eBattleRecordType.Damaged, 1f);
                break;
            case eActionEvent.Destroy:
                Add(eBattleRecordType.Parts_Break, 1f);
                break;
            case eActionEvent.Kill_Normal:
            case eActionEvent.Kill_Boss:
                Add(eBattleRecordType.Kill, 1f);
                break;
            case eActionEvent.SuperArmorBreak:
                Add(eBattleRecordType.Knockdown, 1f);
                break;
        }
    }

    /// <summary>
    /// A hit of the player: extends the combo; knockDown hits also count as knockdowns.
    /// </summary>
    public void OnEventHit(int hitSP, PlayerActor player, bool knockDown)
    {
        if (player == null || player.controllerType != CharacterControllerType.PLAYER)
            return;

        _combo++;
        _comboTime = COMBO_KEEP_TIME;
        if (_combo > GetBattleRecordCount(eBattleRecordType.Combo))
            _records[eBattleRecordType.Combo] = _combo;
        if (knockDown)
            Add(eBattleRecordType.Knockdown, 1f);
    }

    public void UpdateComboTime()
    {
        if (_combo == 0)
            return;

        _comboTime -= Time.deltaTime;
        if (_comboTime <= 0f)
            _combo = 0;
    }

    public void ZoneMoveCompleted()
    {
        _combo = 0;
        _comboTime = 0f;
    }

    /// <summary>
    /// Adds count to a request-job term (same term and sub term are summed).
    /// </summary>
    public void OnEventRequestJob(RequestJobTermsType termsType, string subTermsType, int count)
    {
        string terms = termsType.ToString();
        for (int i = 0; i < _requestJobList.Count; ++i)
        {
            if (_requestJobList[i].TermsType == terms && _requestJobList[i].SubTermsType == subTermsType)
            {
                _requestJobList[i].Count += count;
                return;
            }
        }

        JsonRequestJobUpdate update = new JsonRequestJobUpdate();
        update.TermsType = terms;
        update.SubTermsType = subTermsType;
        update.Count = count;
        update.Overwrite = false;
        _requestJobList.Add(update);
    }

    /// <summary>
    /// Adds the stage terms of the finished mission and sends everything collected.
    /// </summary>
    public void FlushRequestJopUpdate(int questId, bool failed, bool darklair)
    {
        if (darklair == false)
        {
            OnEventRequestJob(RequestJobTermsType.Target_Stage_Play, questId.ToString(), 1);
            if (failed == false)
            {
                OnEventRequestJob(RequestJobTermsType.Target_Stage_Clear, questId.ToString(), 1);
                if (GetBattleRecordCount(eBattleRecordType.UseItem) == 0)
                {
                    OnEventRequestJob(RequestJobTermsType.StageClear_Without_Item, "NONE", 1);
                    OnEventRequestJob(RequestJobTermsType.Target_StageClear_Without_Item, questId.ToString(), 1);
                }
            }
        }

        if (_requestJobList.Count == 0)
            return;

        MetaNetworkManager.SendRequestJobUpdate(null, new List<JsonRequestJobUpdate>(_requestJobList));
        _requestJobList.Clear();
    }
}
