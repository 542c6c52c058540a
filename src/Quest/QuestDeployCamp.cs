/*
 * Controls unpacking of the chair, table and tent gear, which are found by name under the given
 * node. OnInit makes all of them untargetable. OnActive opens each one with OpenGear(false, true),
 * makes it targetable and gives it a god ray. Each CheckCompleted poll clears the ray of every
 * open item. Clearing the chair or tent ray shows a discovery hint, and clearing the table ray
 * makes the table untargetable. The quest completes once every item that exists is open, and
 * completion also finishes the UnpackCamp journal objective.
 */
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Objects.Custom;
using Flutter.UI;
using UnityEngine;

namespace Flutter.Quest
{
	/// <summary>
	/// After the player follows the camp fixing quests, the camp can be deployed
	/// </summary>
	public class QuestDeployCamp : QuestNode
	{
		/// <summary>
		/// Any of these may be null if the named child is missing, and most methods check for that
		/// before using them.
		/// </summary>
		private readonly CampingGear _tableGear = null;
		private readonly CampingGear _chairGear = null;
		private readonly CampingGear _tentGear = null;
		private readonly MoveTarget _chairMoveTarget = null;
		private readonly HintUI _hintUI = null;
		private readonly GodRay.Factory _godRayFactory = null;
		private readonly JournalManager _journalManager;

		/// <summary>
		/// Each ray exists only between OnActive and the clearing of its item. The Clear methods
		/// null it so that their work runs once.
		/// </summary>
		private GodRay _tableGodRay = null;
		private GodRay _chairGodRay = null;
		private GodRay _tentGodRay = null;

		public QuestDeployCamp(string id, int day, Transform campItemsNode, GodRay.Factory godRayFactory, HintUI hintUI, JournalManager journalManager) : base(id, day)
		{
			this._chairGear = campItemsNode.SearchForNamedChild<CampingGear>("CampChairAnimation", false);
			this._tableGear = campItemsNode.SearchForNamedChild<CampingGear>("CampTableAnimation", false);
			this._tentGear = campItemsNode.SearchForNamedChild<CampingGear>("CampTentAnimation", false);
			this._chairMoveTarget = this._chairGear.GetComponent<MoveTarget>();

			this._hintUI = hintUI;
			this._godRayFactory = godRayFactory;
			this._journalManager = journalManager;
		}

		/// <summary>
		/// When the quest initialises, no camping gear should be available to interact with
		/// </summary>
		public override void OnInit()
		{
			base.OnInit();
			if (this._chairGear != null)
			{
				this._chairGear.IsTargetable = false;
			}
			if (this._tableGear != null)
			{
				this._tableGear.IsTargetable = false;
			}
			if (this._tentGear != null)
			{
				this._tentGear.IsTargetable = false;
			}
			// The chair's MoveTarget is also disabled so the chair cannot be targeted through it
			// before activation.
			this._chairMoveTarget.IsTargetable = false;
		}

		/// <summary>
		/// When this quest becomes active, all the camping gear interactions become possible
		/// </summary>
		public override void OnActive()
		{
			if (this._tableGear != null)
			{
				this._tableGear.OpenGear(false, true);
				this._tableGear.IsTargetable = true;
				this._tableGodRay = this._godRayFactory.Create(this._tableGear.transform.position);
			}
			if (this._chairGear != null)
			{
				this._chairGear.OpenGear(false, true);
				this._chairGear.IsTargetable = true;
				this._chairGodRay = this._godRayFactory.Create(this._chairGear.transform.position);
			}
			if (this._tentGear != null)
			{
				this._tentGear.OpenGear(false, true);
				this._tentGear.IsTargetable = true;
				this._tentGodRay = this._godRayFactory.Create(this._tentGear.transform.position);
			}
			base.OnActive();
		}

		/// <summary>
		/// When all the camping gear is opened, the quest is complete
		/// </summary>
		public override bool CheckCompleted()
		{
			// This runs on every poll. After the first clear, the null ray makes each Clear call
			// do nothing, so hints are not repeated.
			if (this._chairGear != null && this._chairGear.IsOpen)
			{
				this.ClearChairGodray();
			}
			if (this._tableGear != null && this._tableGear.IsOpen)
			{
				this.ClearTableGodray();
			}
			if (this._tentGear != null && this._tentGear.IsOpen)
			{
				this.ClearTentGodray();
			}
			// A missing item counts as open. For example, with no tent and both the chair and
			// table open, this returns true.
			return (this._chairGear == null || this._chairGear.IsOpen) && (this._tableGear == null || this._tableGear.IsOpen) && (this._tentGear == null || this._tentGear.IsOpen);
		}

		private void ClearTableGodray()
		{
			if (this._tableGodRay != null)
			{
				this._tableGodRay.FadeAndDestroy();
				this._tableGodRay = null;
				// Only the table is made untargetable once opened; the chair and tent stay
				// targetable.
				this._tableGear.IsTargetable = false;
			}
		}

		private void ClearChairGodray()
		{
			if (this._chairGodRay != null)
			{
				this._chairGodRay.FadeAndDestroy();
				this._chairGodRay = null;

				if (this._hintUI != null)
				{
					// The current hint is faded before the new one is shown.
					this._hintUI.FadeOut(false);
					this._hintUI.DisplayHint("CHAIR_DISCOVERY", true);
				}
			}
		}
		
		private void ClearTentGodray()
		{
			if (this._tentGodRay != null)
			{
				this._tentGodRay.FadeAndDestroy();
				this._tentGodRay = null;
				if (this._hintUI != null)
				{
					this._hintUI.FadeOut(false);
					this._hintUI.DisplayHint("TENT_DISCOVERY", true);
				}
			}
		}

		/// <summary>
		/// All the camping gear is already opened because we don't need to serialise the state of their
		/// phsyics through deserialisations.
		/// </summary>
		public override void OnComplete()
		{
			// Any ray still present here is cleared, and for the chair or tent that also shows its
			// discovery hint.
			this._journalManager.CompleteToDoObjective("UnpackCamp");
			this.ClearTableGodray();
			this.ClearChairGodray();
			this.ClearTentGodray();
			base.OnComplete();
		}

		public override void OnCompleteDeserialise()
		{
			if (this._tableGear != null)
			{
				// These calls pass true as the first argument, where OnActive passes false.
				this._tableGear.OpenGear(true, true);
			}
			if (this._chairGear != null)
			{
				this._chairGear.OpenGear(true, true);
			}
			if (this._tentGear != null)
			{
				this._tentGear.OpenGear(true, true);
			}
			// With no OnCompleteDeserialiseAction registered, the base calls OnComplete. That
			// completes UnpackCamp again and clears any rays left.
			base.OnCompleteDeserialise();
		}
	}
}
