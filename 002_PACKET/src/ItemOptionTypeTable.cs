using System.Collections.Generic;

/// <summary>
/// The options an option type can roll.
/// </summary>
public class ItemOptionTypeTable
{
    public string optionTypeId;
    public List<int> optionIdList = new List<int>();
}
