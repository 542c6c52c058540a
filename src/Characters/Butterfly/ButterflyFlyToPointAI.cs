/*
 * Wraps a single fly-to-point move as a custom AI action. Start registers the sequence, which
 * waits a frame, runs the AI's FlyToPoint coroutine to the stored point, and then hands the AI to
 * the follow-up action.
 */
using System.Collections;
using UnityEngine;

namespace Flutter.Characters.Butterfly
{
    public class ButterflyFlyToPointAI
    {
        private Vector3 _flyToPoint;
        ButterflyController _butterfly;
        readonly ButterflyAI.ButterflyActions _actionOnComplete;

        public ButterflyFlyToPointAI(ButterflyController butterfly, Vector3 flyToPoint, ButterflyAI.ButterflyActions actionOnComplete)
        {
            _butterfly = butterfly;
            _flyToPoint = flyToPoint;
            _actionOnComplete = actionOnComplete;
        }

        public void Start()
        {
            _butterfly.AI.AddCustomAction("FlyToPointAI", false, true, null, PerformFlyToPointSequence, null);
        }

        private IEnumerator PerformFlyToPointSequence(ButterflyController controller)
        {
            yield return new WaitForSeconds(0);

            yield return _butterfly.AI.FlyToPoint(_flyToPoint, true, true);

            // Runs only after FlyToPoint has finished.
            _butterfly.AI.SetCurrentAction(_actionOnComplete);
        }
    }
}
