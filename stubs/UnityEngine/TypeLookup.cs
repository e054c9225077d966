// Stand-in for the Unity engine: finds the game's classes by simple name (scripts are named after their class), or
// by the prefab path an attribute on the class names.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class TypeLookup
    {
        private static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

        // A concrete class of that simple name deriving from baseType; one in the global namespace wins.
        internal static Type ByName(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            string key = baseType.FullName + ":" + name;
            Type found;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            foreach (Type t in LoadedTypes(asm => true))
            {
                if (t.Name != name || t.IsAbstract || t.IsGenericTypeDefinition || !baseType.IsAssignableFrom(t))
                {
                    continue;
                }
                if (found == null || (string.IsNullOrEmpty(t.Namespace) && !string.IsNullOrEmpty(found.Namespace)))
                {
                    found = t;
                }
            }
            lock (s_Cache)
            {
                s_Cache[key] = found;
            }
            return found;
        }

        // The types of the loaded (not dynamic) assemblies the filter takes; those that fail to load are passed over.
        private static IEnumerable<Type> LoadedTypes(Func<Assembly, bool> take)
        {
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || !take(asm))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null)
                    {
                        yield return t;
                    }
                }
            }
        }

        private static Dictionary<string, Type> s_ByPrefabPath;

        // The MonoBehaviour marked with this prefab path: a class carrying an attribute whose constructor argument, or
        // public field or property, is an enum value whose name with "__" turned to "/" is the path, or the path's
        // end after a folder (so "UI/A/B" matches A__B). The longest such name wins; a name on two classes gives none.
        internal static Type ByPrefabPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            Dictionary<string, Type> map = PrefabPathMap();
            string p = path.Replace('\\', '/').Trim('/');
            for (int start = 0; start >= 0 && start < p.Length; )
            {
                Type t;
                if (map.TryGetValue(p.Substring(start), out t))
                {
                    return t;
                }
                int slash = p.IndexOf('/', start);
                start = slash < 0 ? -1 : slash + 1;
            }
            return null;
        }

        private static Dictionary<string, Type> PrefabPathMap()
        {
            lock (s_Cache)
            {
                if (s_ByPrefabPath != null)
                {
                    return s_ByPrefabPath;
                }
            }
            Dictionary<string, Type> map = new Dictionary<string, Type>();
            HashSet<string> ambiguous = new HashSet<string>();
            Assembly engine = typeof(MonoBehaviour).Assembly;
            foreach (Type t in LoadedTypes(asm => asm == engine || Array.Exists(asm.GetReferencedAssemblies(), n => n.Name == engine.GetName().Name)))
            {
                if (t.IsAbstract || t.IsGenericTypeDefinition || !typeof(MonoBehaviour).IsAssignableFrom(t))
                {
                    continue;
                }
                foreach (string name in MarkedEnumNames(t))
                {
                    string key = name.Replace("__", "/");
                    Type other;
                    if (map.TryGetValue(key, out other) && other != t)
                    {
                        ambiguous.Add(key);
                    }
                    map[key] = t;
                }
            }
            foreach (string key in ambiguous)
            {
                map.Remove(key);
            }
            lock (s_Cache)
            {
                s_ByPrefabPath = map;
            }
            return map;
        }

        // Names of the enum values in the attributes declared on the class itself.
        private static List<string> MarkedEnumNames(Type t)
        {
            List<string> names = new List<string>();
            IList<CustomAttributeData> data;
            object[] attributes;
            try
            {
                data = t.GetCustomAttributesData();
                attributes = t.GetCustomAttributes(false);
            }
            catch (Exception)
            {
                return names;
            }
            foreach (CustomAttributeData d in data)
            {
                foreach (CustomAttributeTypedArgument a in d.ConstructorArguments)
                {
                    AddEnumName(names, a.ArgumentType, a.Value);
                }
                foreach (CustomAttributeNamedArgument a in d.NamedArguments)
                {
                    AddEnumName(names, a.TypedValue.ArgumentType, a.TypedValue.Value);
                }
            }
            foreach (object attribute in attributes)
            {
                foreach (FieldInfo f in attribute.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (f.FieldType.IsEnum)
                    {
                        AddEnumName(names, f.FieldType, f.GetValue(attribute));
                    }
                }
                foreach (PropertyInfo pi in attribute.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                {
                    if (pi.PropertyType.IsEnum && pi.CanRead && pi.GetIndexParameters().Length == 0)
                    {
                        AddEnumName(names, pi.PropertyType, pi.GetValue(attribute, null));
                    }
                }
            }
            return names;
        }

        private static void AddEnumName(List<string> names, Type enumType, object value)
        {
            if (enumType == null || !enumType.IsEnum || value == null)
            {
                return;
            }
            object e = Enum.ToObject(enumType, value);
            if (!Enum.IsDefined(enumType, e))
            {
                return;
            }
            string name = e.ToString();
            if (!names.Contains(name))
            {
                names.Add(name);
            }
        }
    }
}
