/*
 * An action node for wandering or patrolling. Its saved settings (mode, ring radii, speed rate,
 * area ids and next node id) come after the base and transition fields. The two runtime fields are
 * neither saved nor copied by Clone, so a cloned node keeps whatever values its target object
 * already had for them.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Wander between minRange and maxRange around the spawn (or current) point, or patrol the
    /// game areas in triggerIDList and then go to changeId.
    /// </summary>
    public class RoamAiData : BaseActionAiData
    {
        public AiRoamType roamType = AiRoamType.Free;
        public float minRange = 1f;
        public float maxRange = 5f;
        public bool roamFromSpawn = true;
        public float moveSpeedRate = 1f;
        public List<int> triggerIDList = new List<int>();
        /// <summary>
        /// Defaults to -1, and Deserialize keeps the current value when "changeId" is missing.
        /// </summary>
        public int changeId = -1;

        // Runtime only.
        public int currentPatrolIndex;
        /// <summary>
        /// Starts as true. It is not written by Serialize and not copied by Clone.
        /// </summary>
        public bool changeStartPosition = true;

        public RoamAiData()
        {
            this.dataType = AiDataType.RoamAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("roamType", roamType);
            dic.Add("minRange", minRange);
            dic.Add("maxRange", maxRange);
            dic.Add("roamFromSpawn", roamFromSpawn);
            dic.Add("moveSpeedRate", moveSpeedRate);
            dic.Add("triggerIDList", triggerIDList);
            dic.Add("changeId", changeId);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            // Unlike the other fields, a missing mode resets to Free instead of keeping the
            // current value.
            roamType = dic.GetEnum<AiRoamType>("roamType", AiRoamType.Free);
            minRange = dic.GetFloat("minRange", minRange);
            maxRange = dic.GetFloat("maxRange", maxRange);
            roamFromSpawn = dic.GetBool("roamFromSpawn", roamFromSpawn);
            moveSpeedRate = dic.GetFloat("moveSpeedRate", moveSpeedRate);
            // A null read becomes an empty list, so triggerIDList is never null after Deserialize.
            triggerIDList = dic.GetBaseTypeList<int>("triggerIDList") ?? new List<int>();
            changeId = dic.GetInt("changeId", changeId);
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            RoamAiData d = (RoamAiData)data;
            d.roamType = roamType;
            d.minRange = minRange;
            d.maxRange = maxRange;
            d.roamFromSpawn = roamFromSpawn;
            d.moveSpeedRate = moveSpeedRate;
            // The area ids go into a new list, so the two nodes can be edited separately.
            d.triggerIDList = new List<int>(triggerIDList);
            d.changeId = changeId;
        }
    }
}
