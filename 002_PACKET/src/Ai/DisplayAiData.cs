/*
 * A node holding what to show (its kind and id) and for how long. These are written after the base
 * fields and read back with the current kind and duration as fallbacks.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Shows a text (string table id) or a speech bubble over the actor for duration seconds.
    /// </summary>
    public class DisplayAiData : BaseAiData
    {
        public DisplayAiType displayType = DisplayAiType.StringID;
        public string displayId = string.Empty;
        /// <summary>
        /// In seconds. It stays 2 unless the saved data gives another value, because Deserialize
        /// falls back to the current value.
        /// </summary>
        public float duration = 2f;

        public DisplayAiData()
        {
            this.dataType = AiDataType.DisplayAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("displayType", displayType);
            dic.Add("displayId", displayId);
            dic.Add("duration", duration);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            displayType = dic.GetEnum<DisplayAiType>("displayType", displayType);
            // Unlike the kind and the duration, the id is read without a fallback, so a missing
            // key takes GetString's default in place of the current value.
            displayId = dic.GetString("displayId");
            duration = dic.GetFloat("duration", duration);
        }

        /// <summary>
        /// data must be a DisplayAiData, or the cast after base.Clone throws.
        /// </summary>
        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            DisplayAiData d = (DisplayAiData)data;
            d.displayType = displayType;
            d.displayId = displayId;
            d.duration = duration;
        }
    }
}
