/*
 * Component type whose only effect is requiring a Collider.
 */
using Flutter.Characters.Butterfly;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Flutter.Objects.Custom
{
    [RequireComponent(typeof(Collider))]
    public class ButterflyRepulsor : MonoBehaviour
    {
    }
}
