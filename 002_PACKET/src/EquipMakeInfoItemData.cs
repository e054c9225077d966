/// <summary>
/// Pairs a list index with the recipe row EquipMakeInfoItem displays.
/// </summary>
public class EquipMakeInfoItemData : ListItemData
{
    public EquipMakeInfoTable info;

    public EquipMakeInfoItemData(int _index, EquipMakeInfoTable _info)
    {
        index           = _index;
        info            = _info;
    }
}
