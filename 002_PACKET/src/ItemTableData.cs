
/// <summary>
/// What every item table row has: its name string id.
/// </summary>
public class ItemTableData
{
    public string nameStringID;
}
