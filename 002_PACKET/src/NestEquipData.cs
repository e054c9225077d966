using System.Collections.Generic;

/// <summary>
/// An equipment of a nest party member, as received from the relay.
/// </summary>
public class NestEquipData
{
    public int EquipID;
    public int Rarity;
    public int Grade;
    public int Level;
    public bool bShow;
    public List<NestOption> equipOptions = new List<NestOption>();
    public List<NestOption> socketOptions = new List<NestOption>();
    // Option id 0 means the equipment has no legendary option.
    public NestOption legendaryOption = new NestOption();
}
