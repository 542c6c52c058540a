// Stand-in for Google VR: the arm model, the controller's pose relative to the head. Written from what the game's scripts call;
// play/ sets the rotation (its `aim` command), the position is a fixed right-hand offset.
using UnityEngine;

public class GvrArmModel : MonoBehaviour
{
    public Quaternion ControllerRotationFromHead { get; set; } = Quaternion.identity;

    /// <summary>
    /// Fixed here; Google VR's arm model works it out from the controller's pose.
    /// </summary>
    public Vector3 ControllerPositionFromHead { get; } = new Vector3(0.2f, -0.5f, 0.3f);
}
