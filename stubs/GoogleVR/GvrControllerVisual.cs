// Stand-in for Google VR: the controller's model (the game shows/hides its GameObject and finds the tooltips' Canvas under it).
using UnityEngine;

public class GvrControllerVisual : MonoBehaviour
{
}
