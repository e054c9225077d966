/*
 * Base of every AI graph node: it turns a node into a string-keyed dictionary and back, copies one
 * node onto another, and builds the right subclass from a saved kind. Subclasses override
 * Serialize, Deserialize and Clone and call the base version first, so the shared fields are
 * handled first. CreateFromDictionary is the read path: Create picks the class from "dataType",
 * and the new object's Deserialize fills it in. Transitions are stored as six parallel lists, one
 * per field, that are written and read by index.
 */
using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// One node of an actor's AI graph: its id, its kind and the ids it links to (slot 0 on
    /// success, 1 on failure, more for the root). currentAiState is the runtime state of the node.
    /// </summary>
    public class BaseAiData : ISerializable
    {
        /// <summary>
        /// None by default. Each subclass constructor sets its own kind, and Deserialize keeps the
        /// current kind when the key is missing.
        /// </summary>
        public AiDataType dataType = AiDataType.None;
        public int id;
        /// <summary>
        /// Holds the ids of the next nodes by slot. Clone gives the copy its own list, so editing
        /// one node's links does not change the other's.
        /// </summary>
        public List<int> connections = new List<int>();

        // Runtime only, not saved.
        public AiState currentAiState = AiState.None;

        public virtual Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("dataType", dataType);
            dic.Add("id", id);
            // The list object itself goes into the dictionary, not a copy, so later changes to
            // connections also show up in the dictionary.
            dic.Add("connections", connections);
            return dic;
        }

        public virtual void Deserialize(Dictionary<string, object> dic)
        {
            id = dic.GetInt("id");
            dataType = dic.GetEnum<AiDataType>("dataType", dataType);
            // If the read gives null, the next step replaces it with an empty list, so connections
            // is never null after Deserialize.
            connections = dic.GetBaseTypeList<int>("connections");
            if (connections == null)
                connections = new List<int>();
        }

        /// <summary>
        /// Copies the kind, id and a new list of connections onto data.
        /// </summary>
        public virtual void Clone(ref BaseAiData data)
        {
            // A null target is left untouched. The caller must create the target beforehand, for
            // example with Create for the same kind.
            if (data == null)
                return;

            data.dataType = dataType;
            data.id = id;
            data.connections = new List<int>(connections);
        }

        /// <summary>
        /// A new, empty node of the given kind (null for kinds that have no data class).
        /// </summary>
        public static BaseAiData Create(AiDataType type)
        {
            // Kinds that are not listed here, including None, fall through to null.
            switch (type)
            {
                case AiDataType.RootAiData: return new RootAiData();
                case AiDataType.RoamAiData: return new RoamAiData();
                case AiDataType.TargetAiData: return new TargetAiData();
                case AiDataType.TrackingAiData: return new TrackingAiData();
                case AiDataType.SiegeAiData: return new SiegeAiData();
                case AiDataType.AttackAiData: return new AttackAiData();
                case AiDataType.VariableAiData: return new VariableAiData();
                case AiDataType.RandomAiData: return new RandomAiData();
                case AiDataType.AnimationAiData: return new AnimationAiData();
                case AiDataType.StackAiData: return new StackAiData();
                case AiDataType.ChangeAiData: return new ChangeAiData();
                case AiDataType.DisplayAiData: return new DisplayAiData();
                case AiDataType.TransitionAiData: return new TransitionAiData();
                case AiDataType.InteractionAIData: return new InteractionAiData();
                case AiDataType.SwitchAIData: return new SwitchAiData();
                case AiDataType.ZoneStackAiData: return new ZoneStackAiData();
                case AiDataType.ZoneSwitchAiData: return new ZoneSwitchAiData();
            }
            return null;
        }

        /// <summary>
        /// Reads a saved node: its "dataType" picks the class, which then reads the rest.
        /// </summary>
        public static BaseAiData CreateFromDictionary(Dictionary<string, object> dic)
        {
            // When there is no "dataType" key the kind is None, Create returns null and nothing is
            // read, so callers must handle a null result.
            BaseAiData data = Create(dic.GetEnum<AiDataType>("dataType", AiDataType.None));
            if (data != null)
                data.Deserialize(dic);
            return data;
        }

        protected static void SerializeAiTransition(List<AiTransitionData> trList, Dictionary<string, object> dic)
        {
            List<int> typeList = new List<int>();
            List<int> rangeList = new List<int>();
            List<float> valueList = new List<float>();
            List<string> sValueList = new List<string>();
            List<int> nValueList = new List<int>();
            List<int> chIdList = new List<int>();
            // Every transition adds one entry to each list, so all six lists end with trList.Count
            // entries and index i in each belongs to transition i.
            for (int i = 0; i < trList.Count; i++)
            {
                typeList.Add((int)trList[i].transitionType);
                rangeList.Add((int)trList[i].transitionRange);
                valueList.Add(trList[i].value);
                sValueList.Add(trList[i].sValue);
                nValueList.Add(trList[i].nValue);
                chIdList.Add(trList[i].changeId);
            }
            dic.Add("trTypeList", typeList);
            dic.Add("trRangeList", rangeList);
            dic.Add("trValueList", valueList);
            dic.Add("trSValueList", sValueList);
            dic.Add("trNValueList", nValueList);
            dic.Add("trChangeIdList", chIdList);
        }

        /// <summary>
        /// Parallel lists by index; a missing range, string or int list reads as 0/empty.
        /// </summary>
        protected static List<AiTransitionData> DeserializeAiTransition(Dictionary<string, object> dic)
        {
            List<AiTransitionData> trList = new List<AiTransitionData>();
            List<int> typeList = dic.GetBaseTypeList<int>("trTypeList");
            List<int> rangeList = dic.GetBaseTypeList<int>("trRangeList");
            List<float> valueList = dic.GetBaseTypeList<float>("trValueList");
            List<string> sValueList = dic.GetStringList("trSValueList");
            List<int> nValueList = dic.GetBaseTypeList<int>("trNValueList");
            List<int> chIdList = dic.GetBaseTypeList<int>("trChangeIdList");
            // The type, float value and change id lists are required. If any of them is missing,
            // no transitions are read at all and the result is an empty list.
            if (typeList == null || valueList == null || chIdList == null)
                return trList;

            for (int i = 0; i < typeList.Count; i++)
            {
                // The type list sets the count, and shorter lists fill in defaults. For example,
                // three types with only two values gives a third transition with value 0; if its
                // change id is also missing it gets -1, and a missing range reads as Custom.
                trList.Add(new AiTransitionData(
                    (AiTransitionType)typeList[i],
                    rangeList != null && i < rangeList.Count ? (AiTransitionRange)rangeList[i] : AiTransitionRange.Custom,
                    i < valueList.Count ? valueList[i] : 0f,
                    sValueList != null && i < sValueList.Count ? sValueList[i] : string.Empty,
                    nValueList != null && i < nValueList.Count ? nValueList[i] : 0,
                    i < chIdList.Count ? chIdList[i] : -1));
            }
            return trList;
        }

        protected static List<AiTransitionData> CloneAiTransitionList(List<AiTransitionData> trList)
        {
            // The capacity is preset to the source count. Each entry goes through its own Clone
            // instead of being shared by reference.
            List<AiTransitionData> newList = new List<AiTransitionData>(trList.Count);
            for (int i = 0; i < trList.Count; i++)
                newList.Add(trList[i].Clone());
            return newList;
        }
    }
}
