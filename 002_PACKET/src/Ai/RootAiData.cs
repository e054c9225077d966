using System.Collections.Generic;

namespace Ai
{
    /// <summary>
    /// Node 0 of every AI graph. Its connections branch by target type (slot 1: enemy, 5: target
    /// selection, 6: hit reaction); connectionEnemy keeps the saved enemy branch because slot 1 is
    /// rewritten at run time to force a jump.
    /// </summary>
    public class RootAiData : BaseAiData
    {
        public int connectionEnemy = -1;
        public bool connectionEnemyChanged;

        public RootAiData()
        {
            this.dataType = AiDataType.RootAiData;
        }

        public override void Deserialize(Dictionary<string, object> dic)
        {
            base.Deserialize(dic);
            connectionEnemy = connections.Count > 1 ? connections[1] : -1;
            connectionEnemyChanged = false;
        }

        public override void Clone(ref BaseAiData data)
        {
            if (data == null)
                return;

            base.Clone(ref data);
            RootAiData d = (RootAiData)data;
            d.connectionEnemy = connectionEnemy;
            d.connectionEnemyChanged = false;
        }
    }
}
