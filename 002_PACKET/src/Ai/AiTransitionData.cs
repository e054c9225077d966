namespace Ai
{
    /// <summary>
    /// A way out of a running command: when the check of transitionType passes (a range, a time, a
    /// hit named sValue, ...), the AI goes to changeId.
    /// </summary>
    public class AiTransitionData
    {
        public AiTransitionType transitionType;
        public AiTransitionRange transitionRange;
        public float value;
        public string sValue = string.Empty;
        public int nValue;
        public int changeId = -1;

        public AiTransitionData()
        {
        }

        public AiTransitionData(AiTransitionType transitionType, AiTransitionRange transitionRange, float value, string sValue, int nValue, int changeId)
        {
            this.transitionType = transitionType;
            this.transitionRange = transitionRange;
            this.value = value;
            this.sValue = sValue ?? string.Empty;
            this.nValue = nValue;
            this.changeId = changeId;
        }

        public AiTransitionData Clone()
        {
            return new AiTransitionData(transitionType, transitionRange, value, sValue, nValue, changeId);
        }
    }
}
