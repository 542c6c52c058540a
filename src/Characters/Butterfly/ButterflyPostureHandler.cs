/*
 * Drives the Animator found on the controller's rig. Plain setters write bools and floats
 * directly. Each posture change is a coroutine, run through the controller's StartCoroutine, that
 * sets a trigger, waits until the Animator consumes it, and only then records _currentState. The
 * idle variants each end by triggering Idle again, and Idle reads _currentState to avoid
 * retriggering. Every call needs _controller.Animator to be non-null. Debug logging runs only when
 * DebugAnimationTriggers is set.
 */
using System.Collections;
using UnityEngine;

namespace Flutter.Characters.Butterfly
{
    public class ButterflyPostureHandler
    {
        private const float UpdateFrequency = 0.1f;

        private readonly ButterflyController _controller;

        /// <summary>
        /// Parameter hashes are computed once per handler, so each call avoids a string lookup.
        /// Each name is looked up as an Animator parameter.
        /// </summary>
        private readonly int HashFly = Animator.StringToHash("Fly");
        private readonly int HashGlide = Animator.StringToHash("Glide");
        private readonly int HashSpeed = Animator.StringToHash("Speed");
        private readonly int HashIdleSpeed = Animator.StringToHash("IdleSpeed");
        private readonly int HashIsMoth = Animator.StringToHash("IsMoth");
        private readonly int HashIdleOpen = Animator.StringToHash("IdleOpen");
        private readonly int HashIdle = Animator.StringToHash("Idle");
        private readonly int HashIdleWink = Animator.StringToHash("IdleWink");
        private readonly int HashIdleFidget = Animator.StringToHash("IdleFidget");
        private readonly int HashIdleFan = Animator.StringToHash("IdleFan");
        private readonly int HashIdleFanGentle = Animator.StringToHash("IdleFanGentle");

        private enum AnimationState
        {
            Fly = 0,
            Glide,
            Idle,
            IdleWink,
            IdleFan,
            IdleFanGentle,
            IdleFidget
        }

        public bool DebugAnimationTriggers;
        /// <summary>
        /// Records the last posture whose trigger completed. It starts at Fly, the enum's zero
        /// value.
        /// </summary>
        private AnimationState _currentState;

        public ButterflyPostureHandler(ButterflyController controller)
        {
            _controller = controller;
        }

        public void SetIsMoth(bool isMoth)
        {
            // Writes straight to the Animator, which CacheBodyRootNode must have found.
            _controller.Animator.SetBool(HashIsMoth, isMoth);
        }

        public void SetIdleOpen(bool isOpen)
        {
            _controller.Animator.SetBool(HashIdleOpen, isOpen);
        }

        public void SetFlySpeed(float speed)
        {
            _controller.Animator.SetFloat(HashSpeed, speed);
        }

        public void SetIdleSpeed(float speed)
        {
            _controller.Animator.SetFloat(HashIdleSpeed, speed);
        }

        public IEnumerator Fly()
        {
            // Clears any pending Idle trigger first, so it cannot fire after the fly transition.
            ClearAnimationTrigger(HashIdle);

            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashFly));
            _currentState = AnimationState.Fly;
        }

        public IEnumerator Glide()
        {
            // Drops a pending Fly trigger before gliding.
            ClearAnimationTrigger(HashFly);

            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashGlide));
            _currentState = AnimationState.Glide;
        }

        public IEnumerator Idle(bool isOpen)
        {
            // IdleOpen is set on every call, so the open or closed pose can change while idle.
            SetIdleOpen(isOpen);

            ClearAnimationTrigger(HashFly);

            // When the butterfly is already idle, no trigger is set and the coroutine ends in the
            // same frame.
            if (_currentState != AnimationState.Idle)
            {
                yield return _controller.StartCoroutine
                    (SetAnimationTriggerAndWait(HashIdle));
            }

            _currentState = AnimationState.Idle;
        }

        public IEnumerator IdleFidget()
        {
            // Each idle variant plays its own trigger and then waits for Idle as well.
            // _currentState therefore ends as Idle, and a later Idle call does not retrigger.
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdleFidget));
            _currentState = AnimationState.IdleFidget;

            // Set back to idle as the last step
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdle));
            _currentState = AnimationState.Idle;
        }

        public IEnumerator IdleWink()
        {
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdleWink));
            _currentState = AnimationState.IdleWink;

            // Set back to idle as the last step
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdle));
            _currentState = AnimationState.Idle;
        }

        public IEnumerator IdleFan()
        {
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdleFan));
            _currentState = AnimationState.IdleFan;

            // Set back to idle as the last step
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdle));
            _currentState = AnimationState.Idle;
        }

        public IEnumerator IdleFanGentle()
        {
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdleFanGentle));
            _currentState = AnimationState.IdleFanGentle;

            // Set back to idle as the last step
            yield return _controller.StartCoroutine
                (SetAnimationTriggerAndWait(HashIdle));
            _currentState = AnimationState.Idle;
        }

        private void ClearAnimationTrigger(int triggerHash)
        {
            _controller.Animator.ResetTrigger(triggerHash);
        }

        private void SetAnimationTrigger(int triggerHash)
        {
            DebugLogTrigger(triggerHash, true);
            _controller.Animator.SetTrigger(triggerHash);
        }

        /// <summary>
        /// For a trigger, GetBool stays true until a transition consumes it, so the loop polls once
        /// per frame until then. A maxWait of 0, which every caller here uses, waits with no limit.
        /// With a maxWait of 2, the trigger is reset and the wait abandoned once the summed frame
        /// time passes 2 s.
        /// </summary>
        private IEnumerator SetAnimationTriggerAndWait(int triggerHash, float maxWait = 0f)
        {
            DebugLogTrigger(triggerHash);
            _controller.Animator.SetTrigger(triggerHash);

            float actualWait = 0f;
            while (_controller.Animator.GetBool(triggerHash))
            {
                yield return new WaitForSeconds(0);
                if (maxWait > 0)
                {
                    actualWait += Time.deltaTime;
                    if (actualWait > maxWait)
                    {
                        Debug.LogFormat("{2} Waited {0}sec for {1} trigger and failed - clearing trigger", actualWait, DebugHashToString(triggerHash), _controller.name);
                        ClearAnimationTrigger(triggerHash);
                        break;
                    }
                }
            }

            DebugLogTrigger(triggerHash, false, true);
        }

        private bool GetAnimationTrigger(int triggerHash)
        {
            return _controller.Animator.GetBool(triggerHash);
        }

        #region Debug

        private void LogFormat(string message, params object[] args)
        {
            if (DebugAnimationTriggers)
            {
                Debug.LogFormat(message, args);
            }
        }

        /// <summary>
        /// Maps the known hashes back to names for log text. Speed and IdleSpeed are not listed, so
        /// they print as unknown with their hash.
        /// </summary>
        private string DebugHashToString(int triggerHash)
        {
            if (triggerHash == HashFly)
            {
                return "Fly";
            }

            if (triggerHash == HashGlide)
            {
                return "Glide";
            }

            if (triggerHash == HashIsMoth)
            {
                return "IsMoth";
            }

            if (triggerHash == HashIdleOpen)
            {
                return "IdleOpen";
            }

            if (triggerHash == HashIdle)
            {
                return "Idle";
            }

            if (triggerHash == HashIdleWink)
            {
                return "IdleWink";
            }

            if (triggerHash == HashIdleFidget)
            {
                return "IdleFidget";
            }

            if (triggerHash == HashIdleFan)
            {
                return "IdleFan";
            }

            if (triggerHash == HashIdleFanGentle)
            {
                return "IdleFanGentle";
            }

            return string.Format("Unknown trigger ({0})", triggerHash);
        }

        /// <summary>
        /// With immediate set, the message says "NO" wait; with isComplete set, it adds "Complete".
        /// </summary>
        private void DebugLogTrigger(int triggerHash, bool immediate = false, bool isComplete = false)
        {
            if (DebugAnimationTriggers)
            {
                Debug.LogFormat("Butterfly Trigger '{0}'{3} (with{1} wait) ({2})", DebugHashToString(triggerHash),
                                immediate ? " NO" : string.Empty, _controller.name,
                                isComplete ? " Complete" : string.Empty);
            }
        }

        #endregion
    }
}
