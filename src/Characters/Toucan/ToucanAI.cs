/*
 * Runs a toucan through repeating sit, stand and sleep actions. Tick picks a weighted random next
 * action whenever the current one is Unsure. SetCurrentAction then stops the controller's
 * coroutines and starts that action's coroutine, which changes posture and plays timed activities
 * through ToucanPostureHandler, then sets Unsure again to close the loop. The Interrupt flag is
 * shared: the action loops consume it, and Tick forwards it to the posture handler. Every
 * coroutine runs on the ToucanController.
 */
using System;
using System.Collections;
using Flutter.Data;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Objects;
using Runaway;
using UnityEngine;


namespace Flutter.Characters.Toucan
{
	public class ToucanAI : IAnimalAI
	{
		private enum ToucanActions
		{
			EatFood,
			Sitting,
			Standing,
			Sleeping,
			Unsure
		}

		/// <summary>
		/// The handler copies DebugToucanAI here while it is still false; setting the property
		/// afterwards, as ToucanController's initializer does, pushes the new value through the
		/// setter.
		/// </summary>
		public ToucanAI (ToucanController controller, PlayerRoot playerRoot, WorldData worldData)
		{
			_controller = controller;
			_playerRoot = playerRoot;
			_worldData = worldData;
			_postureHandler = new ToucanPostureHandler (controller) {
				DebugAnimationTriggers = this.DebugToucanAI
			};
		}

		public bool Interrupt {
			get;
			set;
		}

		public bool DebugToucanAI {
			get {
				return _debugAI;
			}
			set {
				_debugAI = value;
				if (_postureHandler != null) {
					_postureHandler.DebugAnimationTriggers = _debugAI;
				}
			}
		}

		/// <summary>
		/// Only an Unsure action leads to a new choice; while a sit, stand or sleep coroutine runs,
		/// Tick just forwards a raised Interrupt to the posture handler, whose relax idle loop ends
		/// on it.
		/// </summary>
		public void Tick (float deltaTime)
		{
			if (Interrupt) {
				_postureHandler.Interrupt = true;
			}
			if (CurrentAction == ToucanActions.Unsure) {
				DetermineNextAction ();
			}
		}

		public void SetUnsure ()
		{
			SetCurrentAction (ToucanActions.Unsure);
		}

		/// <summary>
		/// Does nothing when the action is unchanged. LastAction records only real actions, so
		/// Sitting, then Unsure, then Standing leaves LastAction as Sitting.
		/// </summary>
		private void SetCurrentAction (ToucanActions action)
		{
			Log ("Toucan Attempting to set Action={0} (was {1})", action.ToString (), LastAction);
			if (action != CurrentAction) {
				if (CurrentAction != ToucanActions.Unsure) {
					LastAction = CurrentAction;
				}
				// Stopping the controller's coroutines ends the previous action's loop and any
				// posture coroutine it started, so the old action cannot keep running beside the
				// new one.
				_controller.StopAllCoroutines ();
				Log ("Toucan Setting Action={0} (was {1})", action.ToString (), LastAction);
				CurrentAction = action;
				// Unsure and EatFood start nothing; for Unsure the next Tick chooses again.
				switch (CurrentAction) {
				case ToucanActions.Sitting:
					_controller.StartCoroutine (RunSitting ());
					break;
				case ToucanActions.Standing:
					_controller.StartCoroutine (RunStanding ());
					break;
				case ToucanActions.Sleeping:
					_controller.StartCoroutine (RunSleep ());
					break;
				}
			}
		}

		public void EnableInteraction (bool isEnabled)
		{
		}

		/// <summary>
		/// These helpers take the MonoBehaviour passed by Invoke(_controller) and run one posture
		/// handler animation on it.
		/// </summary>
		private IEnumerator SitRelaxIdle (MonoBehaviour coroutineObject)
		{
			yield return coroutineObject.StartCoroutine (_postureHandler.RestRelaxIdle (UnityEngine.Random.Range (3f, 16.5f)));
		}

		private IEnumerator SitPreen (MonoBehaviour coroutineObject)
		{
			// The int overload of Random.Range excludes 4, so preenMode is 0 to 3.
			yield return coroutineObject.StartCoroutine (_postureHandler.RestPreen (RandomExtensions.FlipCoin (), UnityEngine.Random.Range (0, 4)));
		}

		private IEnumerator SitLook (MonoBehaviour coroutineObject)
		{
			yield return coroutineObject.StartCoroutine (_postureHandler.RestLook (RandomExtensions.FlipCoin ()));
		}

		private IEnumerator SitPlay (MonoBehaviour coroutineObject)
		{
			yield return coroutineObject.StartCoroutine (_postureHandler.RestPlay ());
		}

		private void BuildRandomSitCoroutines ()
		{
			if (_randomSitCoroutines == null) {
				// Built once and reused; preening carries 200 of the 350 total weight, the other
				// three 50 each.
				_randomSitCoroutines = new []{
					new RandomExtensions.WeightedCoroutine (50, SleepRandomTime),
					new RandomExtensions.WeightedCoroutine (50, SitRelaxIdle),
					new RandomExtensions.WeightedCoroutine (200, SitPreen),
					new RandomExtensions.WeightedCoroutine (50, SitPlay),
				};
			}
		}

		private IEnumerator RunSitting ()
		{
			BuildRandomSitCoroutines ();

			yield return _controller.StartCoroutine (_postureHandler.ChangePosture (ToucanPosture.Sit));

			var sitTime = UnityEngine.Random.Range (10f, 30f);
			var endRestTime = sitTime + Time.time;
			Log ("Toucan Sit start ({0})", sitTime);
			var timeNow = Time.time;
			// The deadline is checked only between activities, each of which runs to completion,
			// so a 10 s sit that starts Play at 9 s lasts at least 22.5 s.
			while (Time.time < endRestTime) {
				// A raised Interrupt is consumed here and ends the sit at the next activity
				// boundary.
				if (Interrupt) {
					Interrupt = false;
					break;
				}
				Log ("Toucan Sit time remaining = {0} sec", endRestTime - Time.time);
				yield return _controller.StartCoroutine (_randomSitCoroutines.RandomWeightedCoroutine ().Invoke (_controller));
			}
			SetCurrentAction (ToucanActions.Unsure);
		}

		private IEnumerator RunStanding ()
		{
			yield return _controller.StartCoroutine (_postureHandler.ChangePosture (ToucanPosture.Stand));

			var standTime = UnityEngine.Random.Range (5f, 10f);
			Log ("Toucan Stand start ({0})", standTime);
			var timeNow = Time.time;
			// Counts down in fixed 0.1 s steps instead of reading the clock, so 5 to 10 s means 50
			// to 100 waits.
			while (standTime > 0f) {
				if (Interrupt) {
					Interrupt = false;
					break;
				}
				Log ("Toucan Stand time remaining = {0} sec", standTime);
				standTime -= UpdateFrequencySeconds;
				yield return new WaitForSeconds (UpdateFrequencySeconds);
			}
			Log ("Toucan Stand Ending");
			SetCurrentAction (ToucanActions.Unsure);
		}

		private IEnumerator SleepRandomTime (MonoBehaviour coroutineObject)
		{
			float sleepTime = UnityEngine.Random.Range (5f, 10f);
			Log ("Toucan Doing nothing for {0} secs", sleepTime);
			while (sleepTime > 0f) {
				if (Interrupt) {
					Interrupt = false;
					break;
				}
				Log ("Toucan Sleep remaining {0} secs", sleepTime);
				sleepTime -= UpdateFrequencySeconds;
				yield return new WaitForSeconds (UpdateFrequencySeconds);
			}
			Log ("Toucan Sleep Ended");
		}

		private IEnumerator SleepIdle (MonoBehaviour coroutineObject)
		{
			yield return coroutineObject.StartCoroutine (_postureHandler.SleepIdle ());
		}

		private void BuildRandomSleepCoroutines ()
		{
			if (_randomSleepCoroutines == null) {
				// Idle pausing has weight 100 and SleepIdle 50, so pausing holds two thirds of the
				// weight.
				_randomSleepCoroutines = new []{
					new RandomExtensions.WeightedCoroutine (100, SleepRandomTime),
					new RandomExtensions.WeightedCoroutine (50, SleepIdle),
				};
			}
		}

		private IEnumerator RunSleep ()
		{
			BuildRandomSleepCoroutines ();

			yield return _controller.StartCoroutine (_postureHandler.ChangePosture (ToucanPosture.Sleep));

			var sleepTime = UnityEngine.Random.Range (10f, 30f);
			var endSleepTime = sleepTime + Time.time;
			Log ("Toucan Sleep start ({0})", sleepTime);
			var timeNow = Time.time;
			while (Time.time < endSleepTime) {
				if (Interrupt) {
					Interrupt = false;
					break;
				}
				Log ("Sleep time remaining = {0} sec", endSleepTime - Time.time);
				yield return _controller.StartCoroutine (_randomSleepCoroutines.RandomWeightedCoroutine ().Invoke (_controller));
			}
			Log ("Toucan Sleep Ending");
			SetCurrentAction (ToucanActions.Unsure);
		}

		private void DetermineNextAction ()
		{
			Log ("Determining next Toucan action");
			ToucanActions nextAction;
			// A queued desired action wins over the random choice, is used once, and clears any
			// pending Interrupt so the new action is not cut short at once.
			if (_nextDesiredAction.HasValue) {
				Interrupt = false;
				nextAction = _nextDesiredAction.Value;
				_nextDesiredAction = null;
			} else {
				// Equal weights of 50 give sleeping, sitting and standing the same share.
				nextAction = RandomExtensions.RandomWeightedAction<ToucanActions> (
					new RandomExtensions.WeightedAction<ToucanActions> (50, () => { return ToucanActions.Sleeping; }),
					new RandomExtensions.WeightedAction<ToucanActions> (50, () => { return ToucanActions.Sitting; }),
					new RandomExtensions.WeightedAction<ToucanActions> (50, () => { return ToucanActions.Standing; })).Invoke ();
			}
			SetCurrentAction (nextAction);
		}

		private bool IsAtPlayerLocation {
			get {
				return _playerRoot.CurrentMapLocation == Enums.MapLocations.Camp;
			}
		}

		private int FriendshipLevel {
			get {
				return _worldData.CapybaraStats.FriendshipLevel;
			}
		}

		public bool RegisterInterrupt ()
		{
			return true;
		}

		public bool StartStroking ()
		{
			return true;
		}

		public bool StopStroking ()
		{
			return true;
		}

		public bool IsEating {
			get;
			private set;
		}

		public bool IsHungry {
			get;
			private set;
		}

		public void WarpToPosition (Transform position)
		{
			_controller.transform.SetPositionAndRotation (position.position, position.rotation);
		}

		private ToucanController _controller;
		private PlayerRoot _playerRoot;
		private WorldData _worldData;
		private ToucanPostureHandler _postureHandler;
		private const float UpdateFrequencySeconds = 0.1f;
		private bool _debugAI;
		private ToucanActions? _nextDesiredAction = null;
		private ToucanActions CurrentAction = ToucanActions.Unsure;
		private ToucanActions LastAction = ToucanActions.Unsure;
		private RandomExtensions.WeightedCoroutine[] _randomSitCoroutines;
		private RandomExtensions.WeightedCoroutine[] _randomSleepCoroutines;

		/// <summary>
		/// The message is inserted as an argument into the colour markup, so its own {0}
		/// placeholders survive for LogFormat to fill from args.
		/// </summary>
		private void Log (string message, params object[] args)
		{
			if (DebugToucanAI) {
				Debug.LogFormat (string.Format ("<color=magenta>{0}</color>", message), args);
			}
		}
	}
}
