// Stand-in for Unity (UnityEngine): Joint, ConfigurableJoint, HingeJoint - a joint holds its Rigidbody still relative to the
// connected body; when the pull on it (the velocity change per step of the bodies hanging from it, times their mass) passes
// breakForce, it breaks: OnJointBreak(force) goes to the object and the joint is removed. Written from what the game's scripts call.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = Mathf.Infinity;
    }

    public class ConfigurableJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
    }
}
