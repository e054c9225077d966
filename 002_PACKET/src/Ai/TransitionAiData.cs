/*
 * Holds the settings of an AI transition: a TransitionCondition, a float, an int and a string
 * operand used to judge it, and an applySEID string. These are saved and restored through the base
 * dictionary format and copied onto another instance in Clone.
 */
using System.Collections.Generic;

namespace Ai
{
    public class TransitionAiData : BaseAiData
    {
        public string applySEID = string.Empty;

        /// <summary>
        /// 遷移判定
        /// </summary>
        public TransitionCondition condition;

        /// <summary>
        /// 判定に使う数値
        /// </summary>
        public float value = 0f;

        /// <summary>
        /// 判定に使うintの数値
        /// </summary>
        public int nValue = 0;

        /// <summary>
        /// 判定に使う文字列
        /// </summary>
        public string sValue = string.Empty;

        public TransitionAiData()
        {
            this.dataType = AiDataType.TransitionAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("condition", condition);
            dic.Add("value", value);
            dic.Add("nValue", nValue);
            dic.Add("sValue", sValue);
            // Surrounding whitespace is trimmed only on save. Deserialize stores the loaded string
            // as is, so an instance built in memory can hold an untrimmed value until it is saved
            // and reloaded.
            dic.Add("applySEID", applySEID.Trim());

            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);

            this.condition = dic.GetEnum<TransitionCondition>("condition");
            this.value = dic.GetFloat("value");
            this.nValue = dic.GetInt("nValue");
            this.sValue = dic.GetString("sValue");
            this.applySEID = dic.GetString("applySEID");
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null) {
                return;
            }

            base.Clone(ref data);
            // The target must be a TransitionAiData; any other subtype makes this cast throw after
            // base.Clone has already run.
            TransitionAiData d = (TransitionAiData)(data);
            d.condition = this.condition;
            d.value = this.value;
            d.nValue = this.nValue;
            d.sValue = this.sValue;
            d.applySEID = this.applySEID;
        }
    }
}
