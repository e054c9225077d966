using UnityEngine;

/// <summary>
/// A dropped item's effect in the field, with the grade of the item it stands for.
/// </summary>
public class DropItemObject : MonoBehaviour
{
    public int itemGrade { get; private set; }
    public bool isEquipment { get; private set; }

    public void SetDropItem_Equipment(int grade)
    {
        itemGrade = grade;
        isEquipment = true;
    }
}
