using System.Collections.Generic;

/// <summary>
/// One dress-room entry: a set of equipment or costume items of a class.
/// </summary>
public class DressRoomData
{
    public int id;
    public CharacterClassType classType;
    public bool equipItem;
    public string dressNameStringId;
    public bool isVisible;
    public List<int> listItemId = new List<int>();
}
