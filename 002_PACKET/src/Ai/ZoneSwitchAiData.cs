/*
 * Holds a named integer and an isSet flag for a zone switch AI entry. Its fields, keys and methods
 * match ZoneStackAiData, differing only in the AiDataType the constructor sets.
 */
using System.Collections.Generic;

namespace Ai
{
    public class ZoneSwitchAiData : BaseAiData
    {
        // 数値名
        public string valueName = string.Empty;

        // 数値
        public int value = 0;

        // セットしてるならのtrue　0からの加算ならfalse
        public bool isSet = false;

        public ZoneSwitchAiData()
        {
            this.dataType = AiDataType.ZoneSwitchAiData;
            // The base constructor runs before this body, so setting id here overrides whatever
            // value it assigned.
            this.id = 0;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("valueName", valueName);
            dic.Add("value", value);
            dic.Add("isSet", isSet);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            this.valueName = dic.GetString("valueName");
            this.value = dic.GetInt("value");
            this.isSet = dic.GetBool("isSet");
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null) {
                return;
            }

            base.Clone(ref data);
            // The target must be a ZoneSwitchAiData; another subtype makes this cast throw after
            // base.Clone has copied the base fields.
            ZoneSwitchAiData d = (ZoneSwitchAiData)(data);
            d.valueName = this.valueName;
            d.value = this.value;
            d.isSet = this.isSet;
        }
    }
}
