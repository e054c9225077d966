/*
 * Exception that carries its reason in Why. Why is not passed to the base Exception, so Message
 * keeps the default text.
 */
using System;

namespace UniLua
{
    internal class UndumpException : Exception
    {
        public string Why;

        public UndumpException(String why)
        {
            Why = why;
        }
    }
}
