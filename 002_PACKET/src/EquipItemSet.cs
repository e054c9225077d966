/*
 * Lists the equipment keys making up one equipment set; the list starts empty.
 */
using System.Collections.Generic;

public class EquipItemSet
{
    public List<EquipmentKeyType> partsList = new List<EquipmentKeyType>();
}
