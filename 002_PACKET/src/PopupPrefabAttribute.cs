using System;

/// <summary>
/// Names the prefab PopupManager loads for a popup class.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class PopupPrefabAttribute : Attribute
{
    public PopupPrefabPath typeName;

    public PopupPrefabAttribute(PopupPrefabPath typeName)
    {
        this.typeName = typeName;
    }
}
