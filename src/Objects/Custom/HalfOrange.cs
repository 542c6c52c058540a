/*
 * Component with a Zenject factory type for creating HalfOrange instances.
 */
using Zenject;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    public class HalfOrange : MonoBehaviour
    {
        public class Factory : Factory<HalfOrange>
        {
            
        }
    }
}
