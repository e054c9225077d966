/*
 * Holds an attack node's settings: the animation, the target distance range, the cooldown with its
 * shared group, and whether the actor turns to the target. Serialize and Deserialize use matching
 * key names, with the current values as defaults for missing keys, and Clone copies every field.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Play attack animation aniKind when the target is between rangeMin and rangeMax, then wait
    /// coolTime seconds before this node (or any node of coolTimeGroup) may attack again.
    /// </summary>
    public class AttackAiData : BaseActionAiData
    {
        public ActionKind aniKind = ActionKind.ATTACK_01;
        public float rangeMin;
        /// <summary>
        /// These defaults (3 units of range, 2 s cooldown) also become the values of a fresh object
        /// whose dictionary lacks the keys.
        /// </summary>
        public float rangeMax = 3f;
        public float coolTime = 2f;
        public int coolTimeGroup;
        public bool lookTarget = true;

        public AttackAiData()
        {
            this.dataType = AiDataType.AttackAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            // The key names must match those read in Deserialize; renaming one side loses the
            // value.
            dic.Add("aniKind", aniKind);
            dic.Add("rangeMin", rangeMin);
            dic.Add("rangeMax", rangeMax);
            dic.Add("coolTime", coolTime);
            dic.Add("coolTimeGroup", coolTimeGroup);
            dic.Add("lookTarget", lookTarget);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            aniKind = dic.GetEnum<ActionKind>("aniKind", aniKind);
            // Each missing key keeps the field's current value.
            rangeMin = dic.GetFloat("rangeMin", rangeMin);
            rangeMax = dic.GetFloat("rangeMax", rangeMax);
            coolTime = dic.GetFloat("coolTime", coolTime);
            coolTimeGroup = dic.GetInt("coolTimeGroup", coolTimeGroup);
            lookTarget = dic.GetBool("lookTarget", lookTarget);
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            // A target of any other type throws InvalidCastException.
            AttackAiData d = (AttackAiData)data;
            d.aniKind = aniKind;
            d.rangeMin = rangeMin;
            d.rangeMax = rangeMax;
            d.coolTime = coolTime;
            d.coolTimeGroup = coolTimeGroup;
            d.lookTarget = lookTarget;
        }
    }
}
