using System;
using System.Collections;
using System.Collections.Generic;
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Extensions;
using UnityEngine;

namespace Flutter.Quest
{
	/// <summary>
	/// Triggers an insect to travel along a flight path in a forest environment
	/// </summary>
	public class QuestButterflyTravelOnFlightPath : QuestNode
	{
		private ButterflyInstance _butterfly;
		private readonly Transform _questRoot;
		private readonly int _pathID;
		private readonly Transform _customAttachPoint;
		private readonly IList<Vector3> _flightPath = new List<Vector3>();
		private Vector3 _startPosition;
		private bool _isComplete;
		private readonly bool _ignoreCollisions;
		private readonly Func<ButterflyInstance> _butterflyFunc;

		public QuestButterflyTravelOnFlightPath(string id, int day, ButterflyInstance butterfly, Transform questTransformRoot, bool ignoreCollisions = false, int pathID = 0, Transform customAttachPoint = null) : base(id, day)
		{
			this.ID = id;
			this._butterfly = butterfly;
			this._pathID = pathID;
			this._questRoot = questTransformRoot;
			this._customAttachPoint = customAttachPoint;
			this._ignoreCollisions = ignoreCollisions;
			this.LoadFlightPath();
		}

		/// <summary>
		/// With this overload the butterfly is resolved on activation or resume, not at
		/// construction.
		/// </summary>
		public QuestButterflyTravelOnFlightPath(string id, int day, Func<ButterflyInstance> butterflyFunc, Transform questTransformRoot, bool ignoreCollisions = false, int pathID = 0, Transform customAttachPoint = null) : base(id, day)
		{
			this.ID = id;
			this._butterflyFunc = butterflyFunc;
			this._pathID = pathID;
			this._questRoot = questTransformRoot;
			this._customAttachPoint = customAttachPoint;
			this._ignoreCollisions = ignoreCollisions;
			this.LoadFlightPath();
		}

		private void LoadFlightPath()
		{
			// The path is read once here. For example, pathID 2 looks up "FlightPath2". Child 0 is
			// the start and children 1..n are waypoints in sibling order, so the object needs at
			// least one child.
			Transform flightPathObj = this._questRoot.SearchForNamedChild("FlightPath" + this._pathID, false);
			this._startPosition = flightPathObj.GetChild(0).transform.position;

			for (var i = 1; i < flightPathObj.childCount; i++)
			{
				this._flightPath.Add(flightPathObj.GetChild(i).transform.position);
			}
		}

		private void EnsureButterfly()
		{
			if (this._butterflyFunc != null)
			{
				this._butterfly = this._butterflyFunc();
			}
		}

		/// <summary>
		/// When the quest is activated, take the butterfly and put it on the start position of the path
		/// </summary>
		public override void OnActive()
		{
			// With the instance constructor _butterflyFunc is null, so the butterfly passed in is
			// kept.
			this.EnsureButterfly();
			this._butterfly.Controller.transform.position = this._startPosition;
			// The action name embeds the quest ID, for example "PerformFlyinSequence(q1)", which
			// keeps each quest's action distinct.
			this._butterfly.Controller.AI.AddCustomAction("PerformFlyinSequence(" + this.ID + ")", false, true, null, this.PerformFlyinSequence);
		}

		/// <summary>
		/// Flies the butterfly on a flight path.  When it completes, set it to rest or leave it there according to wheather a custom attach point is activated
		/// </summary>
		private IEnumerator PerformFlyinSequence(ButterflyController controller)
		{
			// A zero-second wait still defers the flight to a later frame.
			yield return new WaitForSeconds(0.0f);
			yield return controller.StartCoroutine(controller.AI.FlyOnPath(this._flightPath, false, this._ignoreCollisions));

			// Without an attach point the butterfly stays where the path ended and its AI action
			// is left unchanged.
			if (this._customAttachPoint != null)
			{
				controller.SetVelocity(0.0f);
				controller.transform.SetParent(this._customAttachPoint);
				controller.transform.localPosition = Vector3.zero;
				controller.transform.localRotation = Quaternion.identity;
				controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.RestingIndefinite);
			}
			// This is set only after the flight coroutine returns.
			this._isComplete = true;
		}

		/// <summary>
		/// The quest is complete when the insect reaches the end of the flight path
		/// </summary>
		public override bool CheckCompleted()
		{
			return this._isComplete;
		}

		/// <summary>
		/// When the quest is resumes, we need to recreate the post complete positioning of the butterfly
		/// </summary>
		public override void OnCompleteDeserialise()
		{
			// Only the attached case needs rebuilding. The base method is not called, so
			// registered completion actions do not run on resume.
			if (this._customAttachPoint != null)
			{
				this.EnsureButterfly();
				_butterfly.Controller.transform.SetParent(this._customAttachPoint);
				_butterfly.Controller.transform.localPosition = Vector3.zero;
				_butterfly.Controller.transform.localRotation = Quaternion.identity;
				_butterfly.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.RestingIndefinite);
			}
		}
	}
}
