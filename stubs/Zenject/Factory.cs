// Replacement for Zenject: Factory<T>, bound with BindFactory; Create makes a new object from the bound prefab.
// Written from what the game's scripts call.
using System;

namespace Zenject
{
    public class Factory<T>
    {
        internal Func<T> Maker;

        public T Create()
        {
            if (Maker == null)
                throw new ZenjectException($"Factory '{GetType().Name}' for '{typeof(T).Name}' was not made by a container");
            return Maker();
        }
    }
}
