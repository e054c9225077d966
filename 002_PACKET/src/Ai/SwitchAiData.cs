/*
 * The same shape as the stack node but of kind SwitchAIData: a target variable node id, a number
 * and a set-or-add flag. They are saved after the base fields and copied on clone.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Sets (isSet) or adds value to the switch counter of variable node targetVariousId.
    /// </summary>
    public class SwitchAiData : BaseAiData
    {
        public int targetVariousId;
        public int value;
        public bool isSet;

        public SwitchAiData()
        {
            // The kind is spelled SwitchAIData while the class is SwitchAiData. Create maps that
            // kind to this class.
            this.dataType = AiDataType.SwitchAIData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("targetVariousId", targetVariousId);
            dic.Add("value", value);
            dic.Add("isSet", isSet);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            // None of the three reads passes a fallback, so a missing key takes the getter's
            // default.
            targetVariousId = dic.GetInt("targetVariousId");
            value = dic.GetInt("value");
            isSet = dic.GetBool("isSet");
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            SwitchAiData d = (SwitchAiData)data;
            d.targetVariousId = targetVariousId;
            d.value = value;
            d.isSet = isSet;
        }
    }
}
