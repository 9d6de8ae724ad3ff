// Stand-in for Zenject.ZenjectException (Zenject): the error raised for failed bindings, resolves and asserts.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message)
            : base(message)
        {
        }

        public ZenjectException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
