using System.Collections.Generic;

/// <summary>
/// One mail (gift) of the mail list: what it carries and until when.
/// </summary>
public class MailData
{
    public string GUID;
    public string EndTime;
    public int Opened;
    public int Gold;
    public int Cash;
    public int AdventurePoint;
    public int Crystal;
    public int HonorMedal;
    public List<JsonMailItem> Items = new List<JsonMailItem>();
    public List<JsonMailEquipment> Equipments = new List<JsonMailEquipment>();
    public List<JsonMailAvatar> Avatars = new List<JsonMailAvatar>();
}
