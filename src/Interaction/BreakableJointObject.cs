/*
 * Relays Unity's OnJointBreak message from the required Joint. It logs the breaking force, then
 * raises OnJointBroken with no arguments for any subscribers.
 */
using UnityEngine;

namespace Flutter.Interaction
{
    [RequireComponent(typeof(Joint))]
    public class BreakableJointObject : MonoBehaviour
    {
        public delegate void OnJointBrokenHandler();

        public event OnJointBrokenHandler OnJointBroken;

        private void OnJointBreak(float breakForce)
        {
            Debug.LogFormat("Object broken with {0} force", breakForce);

            if(OnJointBroken != null)
            {
                OnJointBroken();
            }
        }
    }
}
