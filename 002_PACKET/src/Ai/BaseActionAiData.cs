/*
 * Adds a list of transitions and three collision and hit flags to the base node. Each of
 * Serialize, Deserialize and Clone first runs the base version and then handles these fields, so
 * the id, kind and connections are always written, read or copied before them.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// A node that moves or acts over time: its transitions and the collision/hit switches it sets
    /// while running.
    /// </summary>
    public class BaseActionAiData : BaseAiData
    {
        /// <summary>
        /// Deserialize replaces this list with a new one rather than filling it, so any reference
        /// kept to the old list stops tracking the node.
        /// </summary>
        public List<AiTransitionData> trList = new List<AiTransitionData>();
        public bool allCollisionTrigger;
        public bool unitCollisionTrigger;
        public bool ignoreHit;

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            SerializeAiTransition(trList, dic);
            dic.Add("allCollisionTrigger", allCollisionTrigger);
            dic.Add("unitCollisionTrigger", unitCollisionTrigger);
            dic.Add("ignoreHit", ignoreHit);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            trList = DeserializeAiTransition(dic);
            allCollisionTrigger = dic.GetBool("allCollisionTrigger");
            unitCollisionTrigger = dic.GetBool("unitCollisionTrigger");
            ignoreHit = dic.GetBool("ignoreHit");
        }

        /// <summary>
        /// The caller must pass a BaseActionAiData or a subclass of it, because the cast after
        /// base.Clone throws InvalidCastException otherwise. The transitions are copied one by one
        /// through CloneAiTransitionList.
        /// </summary>
        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            BaseActionAiData d = (BaseActionAiData)data;
            d.trList = CloneAiTransitionList(trList);
            d.allCollisionTrigger = allCollisionTrigger;
            d.unitCollisionTrigger = unitCollisionTrigger;
            d.ignoreHit = ignoreHit;
        }
    }
}
