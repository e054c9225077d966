// Stand-in for the Unity engine: blank objects standing where an unwritten prefab or scene object would be.
// A placeholder's script is the MonoBehaviour named after the path's last part; failing that, the one marked with the
// path (an attribute holding an enum value whose name, "__" read as "/", is the path past its first folders, see
// TypeLookup.ByPrefabPath). A script added to a placeholder by these rules gets the references its prefab would wire:
// each null serialized field (public or [SerializeField], declared by the game's classes) of type GameObject,
// Transform or a concrete Component gets a blank child named after the field (less a leading "_" or "m_") carrying
// that component; a field typed as a game script the placeholder already holds (on the object, above it, else
// anywhere in it) gets that one. Null serialized lists become empty, and so do arrays, except arrays of objects,
// transforms or engine/NGUI components, which get WiredArrayLength blank children. Children made so are wired in turn, to
// a depth of 3. A blank script whose wiring or wake-up asks these rules for another of its own type gets none, and a
// prefab loaded by the script it is named after carries no copy of that script. GetComponent<T> on a placeholder grows
// a blank T unless the asking method tests it for null and adds a T (or another type it so tests) itself (the prefab did
// not carry that one); the game's GetComponentInParent<T> finding none above a placeholder gets a blank T on it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        private static string LastPart(string path)
        {
            string p = path.Replace('\\', '/').TrimEnd('/');
            int slash = p.LastIndexOf('/');
            return slash >= 0 ? p.Substring(slash + 1) : p;
        }

        // A prefab asset (not in any scene) named after the path's last part, carrying the script of that name.
        internal static GameObject MakePrefab(string path)
        {
            string name = LastPart(path);
            GameObject go = new GameObject(name, true);
            go.m_IsPlaceholder = true;
            Type script = ScriptFor(path);
            if (!OnCallStack(script))
            {
                AddScript(go, script);
            }
            if (EngineLoop.PrefabMade != null)
            {
                EngineLoop.PrefabMade(path, go);
            }
            return go;
        }

        // A script loading the prefab named after itself is loading what it shows, not another copy of itself.
        private static bool OnCallStack(Type t)
        {
            if (t == null)
            {
                return false;
            }
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(false).GetFrames())
            {
                MethodBase method = frame.GetMethod();
                Type owner = method == null ? null : method.DeclaringType;
                while (owner != null && owner != t)
                {
                    owner = owner.DeclaringType;
                }
                if (owner == t)
                {
                    return true;
                }
            }
            return false;
        }

        // A scene object for GameObject.Find: the root and every missing segment are made, the last one carrying its script.
        internal static GameObject MakeScenePath(string path)
        {
            string[] parts = path.Replace('\\', '/').Trim('/').Split('/');
            if (parts.Length == 0 || parts[0].Length == 0)
            {
                return null;
            }
            GameObject root = EngineLoop.FindRoot(parts[0]);
            bool made = false;
            if (root == null)
            {
                root = new GameObject(parts[0], false);
                root.m_IsPlaceholder = true;
                made = true;
            }
            Transform current = root.transform;
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.name == parts[i] && !child.m_Destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    next = MakeChild(current, parts[i]);
                    made = true;
                }
                current = next;
            }
            if (made)
            {
                AddScript(current.gameObject, ScriptFor(current.name));
            }
            return current.gameObject;
        }

        // A blank child placeholder under a placeholder.
        internal static Transform MakeChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name, parent.gameObject.m_IsAsset);
            go.m_IsPlaceholder = true;
            go.layer = parent.gameObject.layer;
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        // The script of a placeholder made for this path (see the file's head).
        private static Type ScriptFor(string path)
        {
            string name = LastPart(path);
            if (name.EndsWith("(Clone)"))
            {
                name = name.Substring(0, name.Length - "(Clone)".Length);
            }
            return TypeLookup.ByName(name, typeof(MonoBehaviour)) ?? TypeLookup.ByPrefabPath(path);
        }

        private static void AddScript(GameObject go, Type t)
        {
            if (t == null)
            {
                return;
            }
            foreach (Component c in go.m_Components)
            {
                if (t.IsInstanceOfType(c))
                {
                    return;
                }
            }
            AddGrown(go, t);
        }

        // Types being added by these rules (wired and woken) right now.
        private static readonly HashSet<Type> s_Adding = new HashSet<Type>();

        // Adds a component by a placeholder rule, wired before it wakes. A script whose wiring or wake-up leads,
        // through these rules, to a blank one of its own type again gets none there (a cycle would never end).
        internal static Component AddGrown(GameObject go, Type t)
        {
            if (!s_Adding.Add(t))
            {
                return null;
            }
            try
            {
                return go.AddComponent(t, true);
            }
            finally
            {
                s_Adding.Remove(t);
            }
        }

        private const int WireDepth = 3;

        // A serialized array of objects, transforms or engine/NGUI components on a placeholder holds this many blanks
        // (the prefab would have sized it; code indexes into such arrays, e.g. one sprite a digit).
        private const int WiredArrayLength = 8;

        // Fills the null serialized references of a script just added to a placeholder (see the file's head).
        internal static void Wire(Component c)
        {
            GameObject go = c.gameObject;
            if (!go.m_IsPlaceholder || go.m_PlaceholderDepth >= WireDepth)
            {
                return;
            }
            Assembly engine = typeof(Placeholders).Assembly;
            for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == engine || t.Assembly.GetName().Name == "Plugins")
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral || !Cloner.IsSerialized(f) || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    object value = WiredValue(go, f);
                    if (value != null)
                    {
                        f.SetValue(c, value);
                    }
                }
            }
        }

        private static object WiredValue(GameObject go, FieldInfo f)
        {
            Type ft = f.FieldType;
            if (ft.IsArray)
            {
                Type et = ft.GetElementType();
                bool blanks = et == typeof(GameObject) || et == typeof(Transform) || (IsWirable(et) && IsStandIn(et));
                Array array = Array.CreateInstance(et, blanks ? WiredArrayLength : 0);
                for (int i = 0; i < array.Length; i++)
                {
                    Transform element = WiredChild(go.transform, FieldObjectName(f.Name) + i);
                    array.SetValue(et == typeof(GameObject) ? (object)element.gameObject : et == typeof(Transform) ? (object)element : element.gameObject.GetComponent(et), i);
                }
                return array;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (ft != typeof(GameObject) && !IsWirable(ft))
            {
                return null;
            }
            if (ft != typeof(GameObject) && ft != typeof(Transform) && !IsStandIn(ft))
            {
                Component existing = ExistingScript(go, ft);
                if (existing != null)
                {
                    return existing;
                }
            }
            Transform child = WiredChild(go.transform, FieldObjectName(f.Name));
            if (ft == typeof(GameObject))
            {
                return child.gameObject;
            }
            if (ft == typeof(Transform))
            {
                return child;
            }
            return child.gameObject.GetComponent(ft);
        }

        // A game script of that type already on the object or above it, else anywhere under the top of the run of
        // placeholders above it (a field of a game script's type points at the one the prefab holds).
        private static Component ExistingScript(GameObject go, Type type)
        {
            Transform top = go.transform;
            bool chain = true;
            for (Transform t = go.transform; t != null; t = t.m_Parent)
            {
                Component c = FirstOn(t.gameObject, type);
                if (c != null)
                {
                    return c;
                }
                chain = chain && t.gameObject.m_IsPlaceholder;
                if (chain)
                {
                    top = t;
                }
            }
            Queue<Transform> queue = new Queue<Transform>();
            queue.Enqueue(top);
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                Component c = FirstOn(t.gameObject, type);
                if (c != null)
                {
                    return c;
                }
                foreach (Transform child in t.m_Children)
                {
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        private static Component FirstOn(GameObject go, Type type)
        {
            foreach (Component c in go.m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        private static readonly Dictionary<KeyValuePair<MethodBase, Type>, bool> s_AddsItself = new Dictionary<KeyValuePair<MethodBase, Type>, bool>();
        private static Dictionary<short, System.Reflection.Emit.OpCode> s_OpCodes;

        // The first method on the stack outside the engine: the code asking.
        private static MethodBase Caller()
        {
            Assembly engine = typeof(Placeholders).Assembly;
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(false).GetFrames())
            {
                MethodBase m = frame.GetMethod();
                if (m != null && m.DeclaringType != null && m.DeclaringType.Assembly != engine)
                {
                    return m;
                }
            }
            return null;
        }

        // Whether the code asking is a stand-in library's (not the game's).
        internal static bool CallerIsStandIn()
        {
            MethodBase caller = Caller();
            return caller == null || IsStandIn(caller.DeclaringType);
        }

        // Whether the code asking for a component adds it itself when it is missing: the prefab did not carry it, so a
        // placeholder gives none and the caller adds its own.
        internal static bool CallerAddsItself(Type type)
        {
            MethodBase caller = Caller();
            if (caller == null)
            {
                return false;
            }
            KeyValuePair<MethodBase, Type> key = new KeyValuePair<MethodBase, Type>(caller, type);
            lock (s_AddsItself)
            {
                bool known;
                if (s_AddsItself.TryGetValue(key, out known))
                {
                    return known;
                }
            }
            bool adds = CallsAddComponent(caller, type);
            lock (s_AddsItself)
            {
                s_AddsItself[key] = adds;
            }
            return adds;
        }

        // The asking method tests a GetComponent<T> result against null right away (== null, != null, or as a bool)
        // and also calls AddComponent<T>, or of another type it tests so: it adds its own when the object has none.
        private static bool CallsAddComponent(MethodBase method, Type type)
        {
            MethodBody body = method.GetMethodBody();
            byte[] il = body == null ? null : body.GetILAsByteArray();
            if (il == null)
            {
                return false;
            }
            Dictionary<short, System.Reflection.Emit.OpCode> codes = OpCodeTable();
            HashSet<Type> added = new HashSet<Type>();
            HashSet<Type> tested = new HashSet<Type>();
            for (int i = 0; i < il.Length; )
            {
                System.Reflection.Emit.OpCode op;
                if (!ReadOpCode(codes, il, i, out op))
                {
                    return false;
                }
                i += op.Size;
                MethodInfo called = CalledMethod(method, op, il, i);
                if (called != null && called.IsGenericMethod && called.DeclaringType.Assembly == typeof(Placeholders).Assembly)
                {
                    if (called.Name == "AddComponent")
                    {
                        added.Add(called.GetGenericArguments()[0]);
                    }
                    else if (called.Name == "GetComponent" && TestsForNull(method, codes, il, i + 4))
                    {
                        tested.Add(called.GetGenericArguments()[0]);
                    }
                }
                i += OperandSize(op, il, i);
            }
            // A tested type that another tested one stands in for when missing (the method adds that one itself) is one
            // of the kinds the prefab may be, not grown either (an effect copy: ActorGravity, ActorBullet, else ActorEffect).
            return tested.Contains(type) && added.Overlaps(tested);
        }

        // At the instruction after a GetComponent call: "ldnull; call op_Equality/op_Inequality" or "call op_Implicit",
        // also after the result is stored in a local and loaded back ("stloc N; ldloc N").
        private static bool TestsForNull(MethodBase method, Dictionary<short, System.Reflection.Emit.OpCode> codes, byte[] il, int at)
        {
            System.Reflection.Emit.OpCode op;
            short stloc0 = System.Reflection.Emit.OpCodes.Stloc_0.Value, ldloc0 = System.Reflection.Emit.OpCodes.Ldloc_0.Value;
            if (at + 1 < il.Length && il[at] >= stloc0 && il[at] <= System.Reflection.Emit.OpCodes.Stloc_3.Value && il[at + 1] - ldloc0 == il[at] - stloc0)
            {
                at += 2;
            }
            else if (at + 3 < il.Length && il[at] == System.Reflection.Emit.OpCodes.Stloc_S.Value && il[at + 2] == System.Reflection.Emit.OpCodes.Ldloc_S.Value
                && il[at + 1] == il[at + 3])
            {
                at += 4;
            }
            if (at < il.Length && il[at] == System.Reflection.Emit.OpCodes.Ldnull.Value)
            {
                at++;
            }
            if (!ReadOpCode(codes, il, at, out op))
            {
                return false;
            }
            MethodInfo called = CalledMethod(method, op, il, at + op.Size);
            return called != null && (called.Name == "op_Equality" || called.Name == "op_Inequality" || called.Name == "op_Implicit");
        }

        private static bool ReadOpCode(Dictionary<short, System.Reflection.Emit.OpCode> codes, byte[] il, int i, out System.Reflection.Emit.OpCode op)
        {
            op = default(System.Reflection.Emit.OpCode);
            if (i >= il.Length)
            {
                return false;
            }
            short value = il[i] == 0xFE && i + 1 < il.Length ? (short)(0xFE00 | il[i + 1]) : il[i];
            return codes.TryGetValue(value, out op);
        }

        // The method a call/callvirt at that operand calls, if it resolves.
        private static MethodInfo CalledMethod(MethodBase method, System.Reflection.Emit.OpCode op, byte[] il, int operand)
        {
            if ((op.Value != System.Reflection.Emit.OpCodes.Call.Value && op.Value != System.Reflection.Emit.OpCodes.Callvirt.Value) || operand + 4 > il.Length)
            {
                return null;
            }
            try
            {
                Type[] typeArgs = method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null;
                Type[] methodArgs = method.IsGenericMethod ? method.GetGenericArguments() : null;
                return method.Module.ResolveMethod(BitConverter.ToInt32(il, operand), typeArgs, methodArgs) as MethodInfo;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static int OperandSize(System.Reflection.Emit.OpCode op, byte[] il, int at)
        {
            switch (op.OperandType)
            {
                case System.Reflection.Emit.OperandType.InlineNone:
                    return 0;
                case System.Reflection.Emit.OperandType.ShortInlineBrTarget:
                case System.Reflection.Emit.OperandType.ShortInlineI:
                case System.Reflection.Emit.OperandType.ShortInlineVar:
                    return 1;
                case System.Reflection.Emit.OperandType.InlineVar:
                    return 2;
                case System.Reflection.Emit.OperandType.InlineI8:
                case System.Reflection.Emit.OperandType.InlineR:
                    return 8;
                case System.Reflection.Emit.OperandType.InlineSwitch:
                    return 4 + 4 * BitConverter.ToInt32(il, at);
                default:
                    return 4;
            }
        }

        private static Dictionary<short, System.Reflection.Emit.OpCode> OpCodeTable()
        {
            if (s_OpCodes == null)
            {
                Dictionary<short, System.Reflection.Emit.OpCode> codes = new Dictionary<short, System.Reflection.Emit.OpCode>();
                foreach (FieldInfo f in typeof(System.Reflection.Emit.OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    System.Reflection.Emit.OpCode op = (System.Reflection.Emit.OpCode)f.GetValue(null);
                    codes[op.Value] = op;
                }
                s_OpCodes = codes;
            }
            return s_OpCodes;
        }

        private static bool IsWirable(Type t)
        {
            return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        private static bool IsStandIn(Type t)
        {
            return t.Assembly == typeof(Placeholders).Assembly || t.Assembly.GetName().Name == "Plugins";
        }

        private static string FieldObjectName(string field)
        {
            if (field.StartsWith("m_") && field.Length > 2)
            {
                return field.Substring(2);
            }
            if (field.StartsWith("_") && field.Length > 1)
            {
                return field.Substring(1);
            }
            return field;
        }

        // The child of that name (two fields naming one object share it), else a new placeholder one level deeper.
        private static Transform WiredChild(Transform parent, string name)
        {
            foreach (Transform child in parent.m_Children)
            {
                if (child.name == name && !child.m_Destroyed)
                {
                    return child;
                }
            }
            Transform made = MakeChild(parent, name);
            made.gameObject.m_PlaceholderDepth = parent.gameObject.m_PlaceholderDepth + 1;
            return made;
        }
    }
}
