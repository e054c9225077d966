using System;

/// <summary>
/// Names the prefab WindowManager loads for a window class.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class WindowPrefabAttribute : Attribute
{
    public WindowPrefabPath typeName;

    public WindowPrefabAttribute(WindowPrefabPath typeName)
    {
        this.typeName = typeName;
    }

    /// <summary>Some windows name the path by its number.</summary>
    public WindowPrefabAttribute(int typeName)
    {
        this.typeName = (WindowPrefabPath)typeName;
    }
}
