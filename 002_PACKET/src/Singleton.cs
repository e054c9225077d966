using System;
using System.Reflection;

/// <summary>
/// Generic access to a manager's single instance: Singleton&lt;T&gt;.instance is the same object as
/// T's own static 'instance' (or 'Instance') property, so both ways reach one manager.
/// </summary>
public static class Singleton<T> where T : class
{
    private static readonly PropertyInfo s_instanceProperty = FindInstanceProperty();

    public static T instance
    {
        get { return (T)s_instanceProperty.GetValue(null, null); }
    }

    private static PropertyInfo FindInstanceProperty()
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
        PropertyInfo property = typeof(T).GetProperty("instance", flags);
        if (property == null)
            property = typeof(T).GetProperty("Instance", flags);
        if (property == null || !typeof(T).IsAssignableFrom(property.PropertyType))
            throw new InvalidOperationException(typeof(T).Name + " has no static instance property");
        return property;
    }
}
