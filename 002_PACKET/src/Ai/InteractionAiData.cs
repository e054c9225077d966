using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// A one-off change to the actor or the stage: a custom event by name, map collision, hiding,
    /// or ignoring hits on a boss part. boolValue switches it on or off.
    /// </summary>
    public class InteractionAiData : BaseAiData
    {
        public InteractionType interactionType = InteractionType.None;
        public string stringValue = string.Empty;
        public bool boolValue = true;

        public InteractionAiData()
        {
            this.dataType = AiDataType.InteractionAIData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("interactionType", interactionType);
            dic.Add("stringValue", stringValue);
            dic.Add("boolValue", boolValue);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            interactionType = dic.GetEnum<InteractionType>("interactionType", interactionType);
            stringValue = dic.GetString("stringValue");
            boolValue = dic.GetBool("boolValue", boolValue);
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            InteractionAiData d = (InteractionAiData)data;
            d.interactionType = interactionType;
            d.stringValue = stringValue;
            d.boolValue = boolValue;
        }
    }
}
