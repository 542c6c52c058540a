/*
 * Turns posture and rest requests from ToucanAI into triggers on the ToucanController's Animator.
 * Each trigger goes through SetAnimationTriggerAndWait, which sets it and yields until the
 * Animator has taken it, so each step begins only after the previous transition started.
 * CurrentPosture is updated after that wait and gates the rest animations: the Rest calls act only
 * while sitting and SleepIdle only while sleeping. ChangePosture is the entry point for switching
 * postures.
 */
using System.Collections;
using UnityEngine;

namespace Flutter.Characters.Toucan
{
	public class ToucanPostureHandler
	{
		private const float UpdateFrequency = 0.1f;
		private ToucanController _controller;
		/// <summary>
		/// Raised by ToucanAI.Tick, read only by RestRelaxIdle, and cleared at the start of every
		/// ChangePosture.
		/// </summary>
		public bool Interrupt{ get; set; }

		public bool DebugAnimationTriggers = true;

		/// <summary>
		/// Starts as Sit, so a first ChangePosture(Sit) fires no trigger and only waits one frame.
		/// </summary>
		public ToucanPosture _currentPosture = ToucanPosture.Sit;
		/// <summary>
		/// Parameter names are hashed once per handler; DebugHashToString compares against these
		/// same values.
		/// </summary>
		readonly int HashStand = Animator.StringToHash ("Stand");
		readonly int HashSit = Animator.StringToHash ("Sit");
		readonly int HashSleep = Animator.StringToHash ("Sleep");
		readonly int HashLook = Animator.StringToHash ("Look");
		readonly int HashPreen = Animator.StringToHash ("Preen");
		readonly int HashPlay = Animator.StringToHash ("Play");
		readonly int HashIsLeft = Animator.StringToHash ("IsLeft");
		readonly int HashRandomInt = Animator.StringToHash ("RandomInt");
		readonly int HashIdle = Animator.StringToHash ("Idle");
		readonly int HashEat = Animator.StringToHash ("Eat");
		readonly int HashEatEnd = Animator.StringToHash ("EatEnd");

		public ToucanPosture CurrentPosture {
			get {
				return _currentPosture;
			}
			private set {
				_currentPosture = value;
				if (DebugAnimationTriggers) {
					Debug.LogFormat ("Toucan SetPosture {0}", _currentPosture);
				}
			}
		}

		public ToucanPostureHandler (ToucanController controller)
		{
			_controller = controller;
		}

		/// <summary>
		/// The posture field changes only after the trigger has been consumed; any other target is
		/// logged as an error and leaves the posture as it was.
		/// </summary>
		private IEnumerator ChangeMainPosture (ToucanPosture desiredPosture)
		{
			switch (desiredPosture) {
			case ToucanPosture.Stand:
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashStand));
				CurrentPosture = ToucanPosture.Stand;
				break;
			case ToucanPosture.Sleep:
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashSleep));
				CurrentPosture = ToucanPosture.Sleep;
				break;
			case ToucanPosture.Sit:
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashSit));
				CurrentPosture = ToucanPosture.Sit;
				break;
			default:
				Debug.LogErrorFormat ("Unhandled Attempt to ChangeMainPosture to go to {0} from {1}", desiredPosture, CurrentPosture);
				break;
			}
		}

		private IEnumerator RevertToMainPosture (ToucanPosture desiredPosture)
		{
			// Only a current Sleep posture needs leaving first: the Sleep trigger is fired again
			// and 2 s pass before the target trigger.
			switch (CurrentPosture) {
			case ToucanPosture.Sleep:
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashSleep));
				CurrentPosture = ToucanPosture.Sleep;
				yield return new WaitForSeconds (2f);
				break;
			default:
				if (DebugAnimationTriggers) {
					Debug.LogFormat ("RevertToMainPosture determined no change required for {0}", CurrentPosture);
				}
				break;
			}
		}

		/// <summary>
		/// Example: from Sleep to Stand, the revert step fires Sleep and waits 2 s, then Stand is
		/// fired; from Sit to Sleep, no revert happens, Sleep fires in ChangeMainPosture and again
		/// below, followed by 2 s.
		/// </summary>
		public IEnumerator ChangePosture (ToucanPosture desiredPosture)
		{
			Interrupt = false;
			// Same posture: one frame passes and no trigger is set.
			if (desiredPosture == CurrentPosture) {
				yield return null;
			} else {
				yield return _controller.StartCoroutine (RevertToMainPosture (desiredPosture));
				yield return _controller.StartCoroutine (ChangeMainPosture (desiredPosture));
				switch (desiredPosture) {
				case ToucanPosture.Sleep:
					yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashSleep));
					CurrentPosture = ToucanPosture.Sleep;
					yield return new WaitForSeconds (2f);
					break;
				}
			}
		}

		void SetLeft (bool isLeft)
		{
			_controller.Animator.SetBool (HashIsLeft, isLeft);
		}

		void SetRandomInt (int randVal)
		{
			_controller.Animator.SetInteger (HashRandomInt, randVal);
		}

		/// <summary>
		/// Each Rest call does nothing unless sitting; after the trigger is taken, a fixed wait
		/// holds the animation before returning.
		/// </summary>
		public IEnumerator RestLook (bool isLeft)
		{
			if (CurrentPosture == ToucanPosture.Sit) {
				SetLeft (isLeft);
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashLook));
				yield return new WaitForSeconds (7.5f);
			}
		}

		public IEnumerator RestPreen (bool isLeft, int preenMode)
		{
			if (CurrentPosture == ToucanPosture.Sit) {
				// RandomInt and IsLeft are set before the trigger so the Animator sees them when
				// the Preen transition is evaluated.
				SetRandomInt (preenMode);
				SetLeft (isLeft);
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashPreen));
				yield return new WaitForSeconds (7f);
			}
		}

		public IEnumerator RestPlay ()
		{
			if (CurrentPosture == ToucanPosture.Sit) {
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashPlay));
				yield return new WaitForSeconds (13.5f);
			}
		}

		public IEnumerator RestRelaxIdle (float relaxTime)
		{
			if (CurrentPosture == ToucanPosture.Sit) {
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashIdle));
				var remainingTime = relaxTime;
				// Counts down in 0.1 s steps, so a 3 s relax is 30 waits, ending early when
				// Interrupt is raised, which it clears.
				while (remainingTime > 0f) {
					if (Interrupt) {
						Interrupt = false;
						break;
					}
					remainingTime -= UpdateFrequency;
					yield return new WaitForSeconds (UpdateFrequency);
				}
				// The Sit trigger returns from idle to sitting; it is fired even after an
				// interrupt.
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashSit));
			}
		}

		public IEnumerator SleepIdle ()
		{
			if (CurrentPosture == ToucanPosture.Sleep) {
				Log ("Running SleepIdle");
				yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashIdle));
				yield return new WaitForSeconds (7f);
			}
		}

		/// <summary>
		/// Unlike the Rest calls, eating checks no posture: Eat, a fixed 10 s, then EatEnd.
		/// </summary>
		public IEnumerator EatFood ()
		{
			yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashEat));
			yield return new WaitForSeconds (10f);
			yield return _controller.StartCoroutine (SetAnimationTriggerAndWait (HashEatEnd));
		}

		void ClearAllTriggers ()
		{
		}

		void SetAnimationTrigger (int triggerHash)
		{
			DebugLogTrigger (triggerHash, true);
			DebugCheckTriggers ();
			_controller.Animator.SetTrigger (triggerHash);
		}

		/// <summary>
		/// Unity resets a trigger when a transition consumes it, so the loop yields one frame at a
		/// time until then; a trigger no transition can take keeps it waiting.
		/// </summary>
		IEnumerator SetAnimationTriggerAndWait (int triggerHash)
		{
			DebugLogTrigger (triggerHash, false);
			DebugCheckTriggers ();
			_controller.Animator.SetTrigger (triggerHash);
			while (_controller.Animator.GetBool (triggerHash)) {
				yield return 0;
			}
		}

		private void Log (string message, params object[] args)
		{
			if (DebugAnimationTriggers) {
				Debug.LogFormat (message, args);
			}
		}

		private string DebugHashToString (int triggerHash)
		{
			if (triggerHash == HashStand) {
				return "Stand";
			}
			if (triggerHash == HashSit) {
				return "Sit";
			}
			if (triggerHash == HashSleep) {
				return "Sleep";
			}
			if (triggerHash == HashLook) {
				return "Look";
			}
			if (triggerHash == HashPreen) {
				return "Preen";
			}
			if (triggerHash == HashPlay) {
				return "Play";
			}
			if (triggerHash == HashIsLeft) {
				return "IsLeft";
			}
			if (triggerHash == HashRandomInt) {
				return "RandomInt";
			}
			if (triggerHash == HashIdle) {
				return "Idle";
			}
			if (triggerHash == HashEat) {
				return "Eat";
			}
			if (triggerHash == HashEatEnd) {
				return "EatEnd";
			}
			// Any hash not among the fields is shown by its numeric value.
			return string.Format ("Unknown trigger ({0})", triggerHash);
		}

		private void DebugLogTrigger (int triggerHash, bool immediate)
		{
			if (DebugAnimationTriggers) {
				// immediate true reads 'with NO wait', false 'with wait'.
				Debug.LogFormat (_controller, "<color=magenta>Toucan Trigger '{0}'</color>(with{1} wait)", DebugHashToString (triggerHash), immediate ? " NO" : string.Empty);
			}
		}

		private void DebugCheckTriggers ()
		{
			// For Debugging Questioning why the Toucan doesn't change posture - this will typically show which Trigger is still TRUE
			if (DebugAnimationTriggers) {
				if (_controller.Animator.GetBool (HashIdle)) {
					Debug.Log ("Toucan Trigger (Idle) is still set!");
				} else if (_controller.Animator.GetBool (HashSit)) {
					Debug.Log ("Toucan Trigger (Sit) is still set!");
				} else if (_controller.Animator.GetBool (HashSleep)) {
					Debug.Log ("Toucan Trigger (Sleep) is still set!");
				} else if (_controller.Animator.GetBool (HashStand)) {
					Debug.Log ("Toucan Trigger (Stand) is still set!");
				}
			}
		}
	}
}
