/// <summary>
/// Positions in the array String2Table.GetItemStringData returns.
/// </summary>
public enum ItemStringType
{
    NAME = 0,
    DESC = 1
}
