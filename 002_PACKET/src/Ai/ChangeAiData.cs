/*
 * A node holding the id of another AI set as a string. It is stored under "aiId" after the base
 * fields and copied on clone.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Switches the actor to another AI set (aiId) and starts it from its root.
    /// </summary>
    public class ChangeAiData : BaseAiData
    {
        /// <summary>
        /// Empty until set. Deserialize overwrites it with whatever GetString returns for "aiId",
        /// because no fallback is passed.
        /// </summary>
        public string aiId = string.Empty;

        public ChangeAiData()
        {
            this.dataType = AiDataType.ChangeAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("aiId", aiId);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            aiId = dic.GetString("aiId");
        }

        /// <summary>
        /// data must be a ChangeAiData, because the cast after base.Clone depends on it.
        /// </summary>
        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            ((ChangeAiData)data).aiId = aiId;
        }
    }
}
