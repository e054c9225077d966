using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Branches to one of its connections at random; weights[i] is the chance weight of
    /// connections[i] (missing weights count 1).
    /// </summary>
    public class RandomAiData : BaseAiData
    {
        public List<int> weights = new List<int>();

        public RandomAiData()
        {
            this.dataType = AiDataType.RandomAiData;
        }

        /// <summary>
        /// The connection index for a roll in [0,1), or -1 when there is none.
        /// </summary>
        public int SelectConnection(float roll)
        {
            int total = 0;
            for (int i = 0; i < connections.Count; ++i)
                total += GetWeight(i);
            if (total <= 0)
                return -1;

            int pick = (int)(roll * total);
            for (int i = 0; i < connections.Count; ++i)
            {
                pick -= GetWeight(i);
                if (pick < 0)
                    return i;
            }
            return connections.Count - 1;
        }

        private int GetWeight(int index)
        {
            return index < weights.Count ? weights[index] : 1;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("weights", weights);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            weights = dic.GetBaseTypeList<int>("weights") ?? new List<int>();
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            ((RandomAiData)data).weights = new List<int>(weights);
        }
    }
}
