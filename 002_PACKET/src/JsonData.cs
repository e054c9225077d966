/*
 * Two response shapes filled from JSON: broken-equipment results with gold and updated lists, and
 * showroom ID lists.
 */
using System.Collections.Generic;

public class JsonBreakEquipment : PacketBase
{
    public int Gold;
    public List<EquipData> EquipmentData;
    public List<JsonItem> UpdateItemList;
}

public class JsonMyShowRoomList : PacketBase
{
    public List<int> EquipmentIDList;
    public List<int> AvatarIDList;
}
