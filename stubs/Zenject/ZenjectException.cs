// Replacement for Zenject: the exception for a binding that can't be resolved. Written from what the game's scripts call.
using System;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
