// Stand-in for the Unity engine: UnityException, thrown for misuse of the engine API.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }
    }
}
