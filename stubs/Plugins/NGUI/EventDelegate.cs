// Stand-in for NGUI: EventDelegate, a callback held by delegate or by target MonoBehaviour and method name.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    // One argument of a method called by name: a fixed value.
    [Serializable]
    public class Parameter
    {
        public object value;

        public Parameter() { }

        public Parameter(object val)
        {
            value = val;
        }
    }

    // Target and method name are kept through Instantiate, as NGUI serializes them; a raw callback
    // (a lambda over locals, a static method) and the parameter values are not.
    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCallback;
    MethodInfo mMethod;
    Parameter[] mParameters;

    public EventDelegate() { }

    // A callback on a MonoBehaviour is held as target and method name, as NGUI does.
    public EventDelegate(Callback call)
    {
        MonoBehaviour mb = call != null ? call.Target as MonoBehaviour : null;
        if (!ReferenceEquals(mb, null))
        {
            mTarget = mb;
            mMethodName = call.Method.Name;
            mMethod = call.Method;
            mParameters = new Parameter[0];
        }
        else
        {
            mCallback = call;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    // Points the delegate at a method of the target by name.
    public void Set(MonoBehaviour target, string methodName)
    {
        mCallback = null;
        mTarget = target;
        mMethodName = methodName;
        mMethod = null;
        mParameters = null;
    }

    // Arguments for a method called by name, one per method parameter (built on first use).
    public Parameter[] parameters
    {
        get
        {
            Cache();
            return mParameters;
        }
    }

    void Cache()
    {
        if (mMethod != null || mTarget == null || string.IsNullOrEmpty(mMethodName)) return;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
        {
            foreach (MethodInfo mi in t.GetMethods(flags | BindingFlags.DeclaredOnly))
            {
                if (mi.Name == mMethodName) { mMethod = mi; break; }
            }
        }
        if (mMethod == null)
        {
            Debug.LogError("EventDelegate: no method " + mMethodName + " on " + mTarget.GetType());
            return;
        }
        ParameterInfo[] pis = mMethod.GetParameters();
        mParameters = new Parameter[pis.Length];
        for (int i = 0; i < pis.Length; i++)
        {
            mParameters[i] = new Parameter();
        }
    }

    // Calls the delegate; false when there is nothing to call (or its target was destroyed).
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null) return false;
        Cache();
        if (mMethod == null) return false;
        object[] args = null;
        if (mParameters.Length > 0)
        {
            ParameterInfo[] pis = mMethod.GetParameters();
            args = new object[mParameters.Length];
            for (int i = 0; i < args.Length; i++)
            {
                args[i] = Convert(mParameters[i] == null ? null : mParameters[i].value, pis[i].ParameterType);
            }
        }
        try
        {
            mMethod.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    static object Convert(object val, Type type)
    {
        if (val == null)
        {
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
        if (type.IsInstanceOfType(val)) return val;
        if (type.IsEnum) return Enum.ToObject(type, val);
        if (val is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(val, type);
        return type.IsValueType ? Activator.CreateInstance(type) : null;
    }

    // Same callback, or same target and method name.
    public override bool Equals(object obj)
    {
        EventDelegate other = obj as EventDelegate;
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        if (mCallback != null || other.mCallback != null) return mCallback == other.mCallback;
        return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
    }

    public override int GetHashCode()
    {
        return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode();
    }

    public override string ToString()
    {
        if (mCallback != null) return mCallback.Method.DeclaringType + "/" + mCallback.Method.Name;
        return mTarget != null ? mTarget.GetType() + "/" + mMethodName : "(empty)";
    }

    // Replaces the list's contents with one delegate for the callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    // Adds the delegate unless an equal one is already in the list.
    public static void Add(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null || del == null) return;
        foreach (EventDelegate d in list)
        {
            if (d != null && d.Equals(del)) return;
        }
        list.Add(del);
    }

    // Calls every delegate of the list in order. A failing delegate is logged and the rest still run;
    // a delegate that empties or replaces the list ends the pass.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate del = list[i];
            if (del == null) continue;
            try
            {
                del.Execute();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
