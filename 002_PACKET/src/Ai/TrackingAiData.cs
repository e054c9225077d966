/*
 * Holds the settings of a tracking AI action: a movement speed multiplier plus two check groups,
 * one on range and one on HP rate. Each group has a target type, a comparison operator, a
 * threshold, a distance, a time and a count. Serialize extends the base dictionary with short keys
 * such as cRngDist and cHpCount, and Deserialize reads the same keys back, so a key renamed in one
 * method must be renamed in the other. Clone copies every field onto an existing instance after
 * the base fields are copied.
 */
using System;
using System.Collections.Generic;

namespace Ai
{
    public class TrackingAiData : BaseActionAiData
    {
        // 移動速度補正
        public float moveSpeedRate = 1.0f;

        // 距離チェック
        public CheckRangeTargetType checkRangeTargetType;
        public ComparisonOperators checkRangeComparison = ComparisonOperators.None;
        public float checkRange = 5.0f;
        public float checkRangeDistance = 20.0f;
        public float checkRangeTime = 1.0f;
        public int checkRangeCount = 1;

        // HP率チェック
        public CheckHpRateTargetType checkHpRateTargetType;
        public ComparisonOperators checkHpRateComparison = ComparisonOperators.None;
        public float checkHpRate = 0.5f;
        public float checkHpRateDistance = 20.0f;
        public float checkHpRateTime = 1.0f;
        public int checkHpRateCount = 1;

        public TrackingAiData()
        {
            this.dataType = AiDataType.TrackingAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("moveSpeedRate", this.moveSpeedRate);
            dic.Add("cRngTargetType", this.checkRangeTargetType);
            dic.Add("cRngComparison", this.checkRangeComparison);
            dic.Add("cRng", this.checkRange);
            dic.Add("cRngDist", this.checkRangeDistance);
            dic.Add("cRngTime", this.checkRangeTime);
            dic.Add("cRngCount", this.checkRangeCount);
            dic.Add("cHpTargetType", this.checkHpRateTargetType);
            dic.Add("cHpComparison", this.checkHpRateComparison);
            dic.Add("cHp", this.checkHpRate);
            dic.Add("cHpDist", this.checkHpRateDistance);
            dic.Add("cHpTime", this.checkHpRateTime);
            dic.Add("cHpCount", this.checkHpRateCount);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            string def = "None";
            // Unlike the other numeric fields, no fallback argument is passed here, so the 1.0
            // initializer is not offered as the default for a missing key.
            this.moveSpeedRate = dic.GetFloat("moveSpeedRate");

            // Enum fields are written as enum values but read back as strings and parsed by member
            // name, with "None" passed to GetString as the fallback. Enum.Parse throws for a name
            // the enum does not define, so renaming an enum member breaks loading of data saved
            // under the old name.
            this.checkRangeTargetType = (CheckRangeTargetType)Enum.Parse(typeof(CheckRangeTargetType), dic.GetString("cRngTargetType", def));
            this.checkRangeComparison = (ComparisonOperators)Enum.Parse(typeof(ComparisonOperators), dic.GetString("cRngComparison", def));
            // Each remaining numeric field passes its current value as the fallback argument. For
            // a freshly constructed instance these are the initializer defaults: range 5, distance
            // 20, time 1 and count 1.
            this.checkRange = dic.GetFloat("cRng", this.checkRange);
            this.checkRangeDistance = dic.GetFloat("cRngDist", this.checkRangeDistance);
            this.checkRangeTime = dic.GetFloat("cRngTime", this.checkRangeTime);
            this.checkRangeCount = dic.GetInt("cRngCount", this.checkRangeCount);

            this.checkHpRateTargetType = (CheckHpRateTargetType)Enum.Parse(typeof(CheckHpRateTargetType), dic.GetString("cHpTargetType", def));
            this.checkHpRateComparison = (ComparisonOperators)Enum.Parse(typeof(ComparisonOperators), dic.GetString("cHpComparison", def));
            this.checkHpRate = dic.GetFloat("cHp", this.checkHpRate);
            this.checkHpRateDistance = dic.GetFloat("cHpDist", this.checkHpRateDistance);
            this.checkHpRateTime = dic.GetFloat("cHpTime", this.checkHpRateTime);
            this.checkHpRateCount = dic.GetInt("cHpCount", this.checkHpRateCount);
        }

        /// <summary>
        /// moveSpeedRate and the range and HP check settings are copied here.
        /// </summary>
        public override void Clone(ref BaseAiData data)
        {
            // A null target is left untouched. Any non-null target must be a TrackingAiData, or
            // the cast below throws InvalidCastException after the base fields have already been
            // copied.
            if (data == null) {
                return;
            }

            base.Clone(ref data);
            TrackingAiData d = (TrackingAiData)(data);
            d.moveSpeedRate = this.moveSpeedRate;
            d.checkRangeTargetType = this.checkRangeTargetType;
            d.checkRangeComparison = this.checkRangeComparison;
            d.checkRange = this.checkRange;
            d.checkRangeDistance = this.checkRangeDistance;
            d.checkRangeTime = this.checkRangeTime;
            d.checkRangeCount = this.checkRangeCount;
            d.checkHpRateTargetType = this.checkHpRateTargetType;
            d.checkHpRateComparison = this.checkHpRateComparison;
            d.checkHpRate = this.checkHpRate;
            d.checkHpRateDistance = this.checkHpRateDistance;
            d.checkHpRateTime = this.checkHpRateTime;
            d.checkHpRateCount = this.checkHpRateCount;
        }
    }
}
