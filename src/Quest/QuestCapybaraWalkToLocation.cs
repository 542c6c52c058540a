/*
 * Makes a capybara walk or run to a point of interest once the quest is active. After an optional
 * delay (default 0), the AI is sent to the destination, and its arrival callback sets the flag
 * that CheckCompleted reports. A quest restored as complete warps the capybara straight there
 * instead.
 */
using System.Collections;
using UnityEngine;
using Flutter.Characters.Capybara;
using Flutter.Enums;

namespace Flutter.Quest
{
	public class QuestCapybaraWalkToLocation : QuestNode
	{
		private readonly CapybaraRoot _capybaraRoot;
		private readonly CapybaraController _capybara;
		private readonly CapybaraAI _capybaraAI;
		private readonly PointsOfInterest _destination;
		private readonly bool _run;
		private bool _hasArrived;
		private float _delay;

		public QuestCapybaraWalkToLocation(string id, int day, CapybaraRoot capybaraRoot, CapybaraController controller, PointsOfInterest destination, bool run, float delay = 0) : base(id, day)
		{
			_capybaraRoot = capybaraRoot;
			_capybara = controller;
			_capybaraAI = _capybara.AI;
			_delay = delay;
			_destination = destination;
			_run = run;
		}

		public override void OnActive()
		{
			base.OnActive();
			_capybara.gameObject.SetActive(true);
			// The delay runs on the root's coroutine. With delay 0 the walk still starts only
			// after a yield.
			_capybaraRoot.StartCoroutine(WalkAfterDelay(_delay));
		}

		private IEnumerator WalkAfterDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			_capybaraAI.SetWalkToPointOfInterest(_destination, _run, HandleOnWalkComplete);
		}

		private void HandleOnWalkComplete()
		{
			_hasArrived = true;
		}

		public override bool CheckCompleted()
		{
			return _hasArrived;
		}

		public override void OnCompleteDeserialise()
		{
			// Warping rather than walking puts a restored save at the end state at once.
			_capybaraAI.WarpToPointOfInterest(_destination);
			base.OnCompleteDeserialise();
		}
	}
}
