/*
 * Trigger volume that keeps butterflies inside it. A butterfly whose data ID is listed counts up
 * on entering and down on leaving, and turns around once it is in no listed bounds.
 */
using System.Collections.Generic;
using Flutter.Characters.Butterfly;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    [RequireComponent(typeof(Collider))]
    public class ButterflyBounds : MonoBehaviour
    {
        public List<string> ContainedButterflies = new List<string>();

        public void Start()
        {
            // Every collider on the object becomes a trigger, so the OnTrigger callbacks fire
            // instead of physical collisions.
            foreach (var i in GetComponents<Collider>())
            {
                i.isTrigger = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var butterfly = other.gameObject.GetComponent<ButterflyController>();

            if (butterfly != null
                && ContainedButterflies.Contains(butterfly.ButterflyData.ID))
            {
                butterfly.ActiveBoundsCount--;

                // With overlapping bounds, a butterfly inside two that leaves one still has a
                // count of 1 and keeps flying.
                if (butterfly.ActiveBoundsCount <= 0)
                {
                    butterfly.TurnAround();
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            var butterfly = other.gameObject.GetComponent<ButterflyController>();

            if (butterfly != null
                && ContainedButterflies.Contains(butterfly.ButterflyData.ID))
            {
                butterfly.ActiveBoundsCount++;
            }
        }
    }
}
