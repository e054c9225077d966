/*
 * Holds the settings of a variable condition: a VariableCondition, a target type string, two
 * comparison operators, numeric and string operands, an angle window, a status effect ID, a count
 * threshold and two int lists. Serialize writes every field under its own name. Deserialize also
 * normalises what it loads: for Range and HpRate conditions the target "Enemy" becomes "Target",
 * and the main comparison collapses to GreaterThan, LessThan or None. Clone copies the fields onto
 * an existing instance and shares the list objects rather than duplicating them.
 */
using System.Collections.Generic;

namespace Ai
{
    public class VariableAiData : BaseAiData
    {
        public VariableCondition valueCondition;

        /// <summary>
        /// 行動者
        /// </summary>
        public string targetType = "None";

        /// <summary>
        /// 比較演算子
        /// </summary>
        public ComparisonOperators comparison = ComparisonOperators.None;

        /// <summary>
        /// 増減する際、数値加算
        /// </summary>
        public int stackAdd = 0;

        /// <summary>
        /// 増減する数値
        /// </summary>
        public float value = 0f;

        /// <summary>
        /// 増減する数値(文字)
        /// </summary>
        public string valueStr = string.Empty;

        /// <summary>
        /// 増減する数値(float)
        /// </summary>
        public float valueFloat = 0f;

        /// <summary>
        /// 距離計算 - 角度
        /// </summary>
        public int angle = 360;

        /// <summary>
        /// 距離計算 - 角度オフセット
        /// </summary>
        public int angleOffset = 0;

        /// <summary>
        /// ステータスエフェクト
        /// </summary>
        public string statusEffectID = string.Empty;

        /// <summary>
        /// 比較演算子(ステータスエフェクト)
        /// </summary>
        public ComparisonOperators comparisonSE = ComparisonOperators.None;

        /// <summary>
        /// 条件を1つ以上満たしてると言った判断を扱いたいとき用(仮想ブロック鎮圧(個別にカウント)とか)
        /// </summary>
        public int countInRange = 0;

        public List<int> intList = new List<int>();

        public List<int> intList2 = new List<int>();

        public VariableAiData()
        {
            this.dataType = AiDataType.VariableAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("valueCondition", valueCondition);
            dic.Add("targetType", targetType);
            dic.Add("comparison", comparison);
            dic.Add("stackAdd", stackAdd);
            dic.Add("value", value);
            dic.Add("valueStr", valueStr);
            dic.Add("valueFloat", valueFloat);
            dic.Add("angle", angle);
            dic.Add("angleOffset", angleOffset);
            dic.Add("statusEffectID", statusEffectID.Trim());
            dic.Add("comparisonSE", comparisonSE);
            dic.Add("countInRange", countInRange);
            dic.Add("intList", intList);
            dic.Add("intList2", intList2);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);

            this.valueCondition = dic.GetEnum<VariableCondition>("valueCondition");
            this.targetType = dic.GetString("targetType");

            // The rename applies only to Range and HpRate; every other condition keeps "Enemy" as
            // loaded.
            switch (this.valueCondition) {
                case VariableCondition.Range:
                case VariableCondition.HpRate:
                    if ("Enemy" == this.targetType) {
                        this.targetType = "Target";
                    }
                    break;
            }

            string cp = dic.GetString("comparison");

            // Only four names are recognised, and the or-equal forms fold into the strict ones.
            // For example, a saved "GreaterThanOrEqualTo" loads as GreaterThan and "LessThan"
            // stays LessThan. Any other string yields None.
            if ("GreaterThanOrEqualTo" == cp || "GreaterThan" == cp) {
                cp = "GreaterThan";
                this.comparison = (ComparisonOperators)System.Enum.Parse(typeof(ComparisonOperators), cp);
            } else if ("LessThanOrEqualTo" == cp || "LessThan" == cp) {
                cp = "LessThan";
                this.comparison = (ComparisonOperators)System.Enum.Parse(typeof(ComparisonOperators), cp);
            } else {
                this.comparison = ComparisonOperators.None;
            }

            this.stackAdd = dic.GetInt("stackAdd");
            this.value = dic.GetFloat("value");
            this.valueStr = dic.GetString("valueStr");
            this.valueFloat = dic.GetFloat("valueFloat");
            this.angle = dic.GetInt("angle");
            this.angleOffset = dic.GetInt("angleOffset");
            this.statusEffectID = dic.GetString("statusEffectID");

            // An empty string maps to None. Any other text is parsed by enum name, so an unknown
            // name makes Enum.Parse throw.
            cp = dic.GetString("comparisonSE");
            this.comparisonSE = string.Empty != cp ? (ComparisonOperators)System.Enum.Parse(typeof(ComparisonOperators), dic.GetString("comparisonSE")) : ComparisonOperators.None;
            this.countInRange = dic.GetInt("countInRange");

            // A null result is replaced with an empty list for both lists, so callers can iterate
            // them without a null check.
            this.intList = dic.GetBaseTypeList<int>("intList");

            if (this.intList == null) {
                this.intList = new List<int>();
            }

            this.intList2 = dic.GetBaseTypeList<int>("intList2");

            if (this.intList2 == null) {
                this.intList2 = new List<int>();
            }
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null) {
                return;
            }

            base.Clone(ref data);
            VariableAiData d = (VariableAiData)(data);
            d.valueCondition = this.valueCondition;
            d.targetType = this.targetType;
            d.comparison = comparison;
            d.stackAdd = stackAdd;
            d.value = this.value;
            d.valueStr = this.valueStr;
            d.valueFloat = this.valueFloat;
            d.angle = this.angle;
            d.angleOffset = this.angleOffset;
            d.statusEffectID = this.statusEffectID;
            d.comparisonSE = this.comparisonSE;
            d.countInRange = this.countInRange;
            // The list references are shared, so adding to or removing from intList or intList2 on
            // either instance is seen by both.
            d.intList = this.intList;
            d.intList2 = this.intList2;
        }
    }
}
