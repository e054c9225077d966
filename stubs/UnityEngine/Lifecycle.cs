// Stand-in for the Unity engine: finds and calls the message methods (Awake, Start, Update...) by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        // All methods of that name, most derived first (its own class, then bases), stopping at the engine's classes.
        private static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Cache[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
            {
                return found;
            }
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Lifecycle).Assembly && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)))
                {
                    break;
                }
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && !m.IsAbstract)
                    {
                        list.Add(m);
                    }
                }
            }
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        // The method the engine would call: one taking no arguments, or one taking the given argument.
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == argCount)
                {
                    return m;
                }
            }
            return null;
        }

        internal static MethodInfo FindForMessage(Type type, string name, bool hasValue)
        {
            MethodInfo[] all = Methods(type, name);
            if (hasValue)
            {
                foreach (MethodInfo m in all)
                {
                    if (m.GetParameters().Length == 1)
                    {
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in all)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            if (!hasValue)
            {
                foreach (MethodInfo m in all)
                {
                    if (m.GetParameters().Length == 1)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        // Calls the named message; exceptions are logged, as the engine does, and the loop goes on.
        internal static object Call(object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return null;
            }
            return Invoke(m, target, null);
        }

        internal static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && (args == null || args.Length == 0))
                {
                    Type pt = ps[0].ParameterType;
                    args = new object[] { ps[0].HasDefaultValue ? ps[0].DefaultValue : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                else if (ps.Length == 0)
                {
                    args = null;
                }
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
