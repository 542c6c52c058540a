// Replacement for Zenject: the [Inject] and [InjectOptional] attributes. Written from what the game's scripts call.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field
        | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
    }

    // Like [Inject], but leaves the member (or parameter) null when nothing is bound to its type.
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Field | AttributeTargets.Property
        | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : Attribute
    {
    }
}
