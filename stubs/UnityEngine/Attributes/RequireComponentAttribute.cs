// Stand-in for the Unity engine: [RequireComponent] (the engine adds the named components with this one).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponentAttribute : Attribute
    {
        internal readonly Type m_Type0;

        public RequireComponentAttribute(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
