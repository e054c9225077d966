/*
 * Holds an animation node's settings. Serialize adds the two fields to the base dictionary,
 * Deserialize reads them back with the current values as defaults, and Clone copies them onto
 * another AnimationAiData.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Play aniKind once; success when it ends.
    /// </summary>
    public class AnimationAiData : BaseActionAiData
    {
        public ActionKind aniKind = ActionKind.IDLE;
        public bool lookTarget;

        public AnimationAiData()
        {
            this.dataType = AiDataType.AnimationAiData;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = base.Serialize();
            dic.Add("aniKind", aniKind);
            dic.Add("lookTarget", lookTarget);
            return dic;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            // A missing key keeps the field's current value, so a dictionary without lookTarget
            // leaves it unchanged.
            aniKind = dic.GetEnum<ActionKind>("aniKind", aniKind);
            lookTarget = dic.GetBool("lookTarget", lookTarget);
        }

        public override void Clone(ref BaseAiData data)
        {
            // A null target copies nothing, not even the base fields.
            if (data == null)
                return;

            base.Clone(ref data);
            // A target of any other type throws InvalidCastException.
            AnimationAiData d = (AnimationAiData)data;
            d.aniKind = aniKind;
            d.lookTarget = lookTarget;
        }
    }
}
