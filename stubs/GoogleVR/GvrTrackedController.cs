// Stand-in for Google VR: the tracked controller object (the game only looks it up and injects it).
using UnityEngine;

public class GvrTrackedController : MonoBehaviour
{
}
