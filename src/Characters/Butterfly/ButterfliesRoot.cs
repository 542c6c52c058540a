/*
 * Empty marker component; ButterflyAI's constructor takes one but does not store it.
 */
using UnityEngine;

namespace Flutter.Characters.Butterfly
{
    public class ButterfliesRoot : MonoBehaviour
    {
    }
}
