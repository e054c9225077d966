/*
 * An action node holding the ring and timing settings for staying at a distance from a target.
 * Each value is written after the base and transition fields and read back with its current value
 * as the fallback, so saved data that lacks a key keeps the defaults set here. Clone copies every
 * setting onto the SiegeAiData it is given.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Keep between rangeMin and rangeMax of the target for keepingTime (+ up to extraTime)
    /// seconds, moving at insideMoveSpeed inside the ring; fails beyond failureRange.
    /// </summary>
    public class SiegeAiData : BaseActionAiData
    {
        /// <summary>
        /// The defaults give a ring from 2 to 5 that fails beyond 15. Nothing in this class checks
        /// that rangeMin, rangeMax and failureRange are in rising order.
        /// </summary>
        public float rangeMin = 2f;
        public float rangeMax = 5f;
        public float failureRange = 15f;
        public float insideMoveSpeed = 0.5f;
        public bool lookForward;
        /// <summary>
        /// With the defaults, the time held is 2 seconds plus up to 1 more, so between 2 and 3
        /// seconds.
        /// </summary>
        public float keepingTime = 2f;
        public float extraTime = 1f;

        public SiegeAiData()
        {
            this.dataType = AiDataType.SiegeAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("rangeMin", rangeMin);
            dic.Add("rangeMax", rangeMax);
            dic.Add("failureRange", failureRange);
            dic.Add("insideMoveSpeed", insideMoveSpeed);
            dic.Add("lookForward", lookForward);
            dic.Add("keepingTime", keepingTime);
            dic.Add("extraTime", extraTime);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            rangeMin = dic.GetFloat("rangeMin", rangeMin);
            rangeMax = dic.GetFloat("rangeMax", rangeMax);
            failureRange = dic.GetFloat("failureRange", failureRange);
            insideMoveSpeed = dic.GetFloat("insideMoveSpeed", insideMoveSpeed);
            lookForward = dic.GetBool("lookForward", lookForward);
            keepingTime = dic.GetFloat("keepingTime", keepingTime);
            extraTime = dic.GetFloat("extraTime", extraTime);
        }

        /// <summary>
        /// data must be a SiegeAiData, or the cast after base.Clone throws.
        /// </summary>
        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            SiegeAiData d = (SiegeAiData)data;
            d.rangeMin = rangeMin;
            d.rangeMax = rangeMax;
            d.failureRange = failureRange;
            d.insideMoveSpeed = insideMoveSpeed;
            d.lookForward = lookForward;
            d.keepingTime = keepingTime;
            d.extraTime = extraTime;
        }
    }
}
