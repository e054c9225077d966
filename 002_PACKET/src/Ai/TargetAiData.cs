/*
 * A node holding the search settings for choosing a target: the kind of target, how to pick among
 * candidates, the range, a trigger filter, and a monster id and a status effect id, each paired
 * with a node id to go to. Serialize writes them after the base fields. Deserialize reads the
 * enums, the range and the node ids with their current values as fallbacks, while the two strings
 * have no fallback.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Pick a target of targetType within searchRange by findCondition; monsterId and
    /// statusEffectID narrow the search and name the nodes to go to when they match.
    /// </summary>
    public class TargetAiData : BaseAiData
    {
        public TargetType targetType = TargetType.Enemy;
        public FindCondition findCondition = FindCondition.Closest;
        public float searchRange = 10f;
        public TriggerType triggerType = TriggerType.NONE;
        public string monsterId = string.Empty;
        /// <summary>
        /// Both of the "go to" node ids default to -1 and are kept when the saved data lacks the
        /// key.
        /// </summary>
        public int monsterIdToAI = -1;
        public string statusEffectID = string.Empty;
        public int statusEffectToAI = -1;

        public TargetAiData()
        {
            this.dataType = AiDataType.TargetAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("targetType", targetType);
            dic.Add("findCondition", findCondition);
            dic.Add("searchRange", searchRange);
            dic.Add("triggerType", triggerType);
            dic.Add("monsterId", monsterId);
            dic.Add("monsterIdToAI", monsterIdToAI);
            // Only the written value is trimmed. Leading and trailing spaces are dropped from the
            // saved data but remain in the field itself and in a Clone.
            dic.Add("statusEffectID", statusEffectID.Trim());
            dic.Add("statusEffectToAI", statusEffectToAI);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            targetType = dic.GetEnum<TargetType>("targetType", targetType);
            findCondition = dic.GetEnum<FindCondition>("findCondition", findCondition);
            searchRange = dic.GetFloat("searchRange", searchRange);
            triggerType = dic.GetEnum<TriggerType>("triggerType", triggerType);
            monsterId = dic.GetString("monsterId");
            monsterIdToAI = dic.GetInt("monsterIdToAI", monsterIdToAI);
            statusEffectID = dic.GetString("statusEffectID");
            statusEffectToAI = dic.GetInt("statusEffectToAI", statusEffectToAI);
        }

        /// <summary>
        /// data must be a TargetAiData, or the cast after base.Clone throws.
        /// </summary>
        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            TargetAiData d = (TargetAiData)data;
            d.targetType = targetType;
            d.findCondition = findCondition;
            d.searchRange = searchRange;
            d.triggerType = triggerType;
            d.monsterId = monsterId;
            d.monsterIdToAI = monsterIdToAI;
            d.statusEffectID = statusEffectID;
            d.statusEffectToAI = statusEffectToAI;
        }
    }
}
