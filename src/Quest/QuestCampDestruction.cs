using UnityEngine;
using Flutter.UI;
using Flutter.Objects.Custom;
using Flutter.Managers;
using Flutter.Extensions;

namespace Flutter.Quest
{
	/// <summary>
	/// Quest node representing fixing camp items after the camp has been destroyed
	/// </summary>
	public class QuestCampDestruction : QuestNode
	{
		private readonly AudioManager _audioManager;
		private readonly GodRay.Factory _godRayFactory;
		private readonly Transform _questRootNode;
		private readonly Transform _tableNormalPosition;
		private readonly Transform _tableTippedPosition;
		private readonly Table _table;
		private readonly Transform _chairNormalPosition;
		private readonly Transform _chairTippedPosition;
		private readonly Chair _chair;
		private readonly TentObject _tent;

		private GodRay _tableGodRay;
		private GodRay _chairGodRay;
		private GodRay _tentGodRay;
		private bool _tableReturned;
		private bool _chairReturned;
		private bool _tentFixed;

		/// <summary>
		/// Props are found by child name under the quest root once, at construction.
		/// </summary>
		public QuestCampDestruction(string id, int day, AudioManager audioManager, GodRay.Factory godRayFactory, Transform questRootNode) : base(id, day)
		{
			this.ID = id;
			this._audioManager = audioManager;
			this._godRayFactory = godRayFactory;
			this._questRootNode = questRootNode;

			this._table = this._questRootNode.SearchForNamedChild<Table>("CampTableAnimation", false);
			this._tableNormalPosition = this._questRootNode.SearchForNamedChild("TableNormalPosition", false);
			this._tableTippedPosition = this._questRootNode.SearchForNamedChild("TableTippedPosition", false);
			this._chair = this._questRootNode.SearchForNamedChild<Chair>("CampChairAnimation", false);
			this._chairNormalPosition = this._questRootNode.SearchForNamedChild("ChairNormalPosition", false);
			this._chairTippedPosition = this._questRootNode.SearchForNamedChild("ChairTippedPosition", false);
			this._tent = this._questRootNode.SearchForNamedChild<TentObject>("CampTentAnimation", false);
		}

		/// <summary>
		/// Lock the table once the quest is initialised.  We don't want the player to move the table.
		/// </summary>
		public override void OnInit()
		{
			// OnInit runs after all quests are created, so the table is locked before this quest
			// is ever active.
			this._table.LockTable(true);
		}

		/// <summary>
		/// Whent the quest becomes active, destroy the camp
		/// </summary>
		public override void OnActive()
		{
			Debug.Log("QuestCampDestruction Activated");

			this._audioManager.PlayOneShot("event:/SFX/World Sounds/CampCollapse", this._tent.transform.position, 1.0f);

			this.SetTableReturned(false);
			this.SetChairReturned(false);
			this.SetTentFixed(false);

			// The base runs last, so a registered activation action sees the camp already wrecked.
			base.OnActive();
		}

		/// <summary>
		/// Ensure the camp is in its correct place then complete the quest
		/// </summary>
		public override void OnComplete()
		{
			this._audioManager.PlayOneShot("event:/Music/Stingers/PuzzleSolved", this._table.transform.position, 0f);
			// SetCompletedStatus calls base.OnComplete, not this override, so the stinger plays
			// only on live completion and not on resume.
			this.SetCompletedStatus();
		}

		/// <summary>
		/// Ensure the camp is in its correct place then complete the quest
		/// </summary>
		public override void OnCompleteDeserialise()
		{
			// This replaces the base behaviour, so a registered OnCompleteDeserialiseAction never
			// runs. OnCompleteAction fires instead through SetCompletedStatus.
			this.SetCompletedStatus();
		}

		/// <summary>
		/// Return all objects to their normal state
		/// </summary>
		private void SetCompletedStatus()
		{
			this.SetTableReturned(true);
			this.SetChairReturned(true);
			this.SetTentFixed(true);

			base.OnComplete();
		}

		/// <summary>
		/// When all the objects are in their normal place, the quest is complete
		/// </summary>
		public override bool CheckCompleted()
		{
			// Because the table's physics are lumpy, it can return an inaccurate position result
			// So we should only consider it's return when close to the home position
			if (!this._tableReturned)
			{
				// sqrMagnitude under 0.2 means within about 0.447 units of home (the square root
				// of 0.2), which avoids a square root each check.
				float distance = (this._table.transform.position - this._tableNormalPosition.position).sqrMagnitude;
				if (distance < 0.2f)
				{
					// Snaps the table to its normal position. The flag then stays set, so moving
					// the table away afterwards does not undo progress.
					this.SetTableReturned(true);
				}
			}

			// Because the chair's physics are lumpy, it can return an inaccurate position result
			// So we should only consider it's return when close to the home position
			if (!this._chairReturned)
			{
				float distance = (this._chair.transform.position - this._chairNormalPosition.position).sqrMagnitude;
				if (distance < 0.2f)
				{
					this.SetChairReturned(true);
				}
			}

			if (!this._tentFixed)
			{
				this.CheckTentFixed();
			}

			return this._tableReturned && this._chairReturned && this._tentFixed;
		}

		/// <summary>
		/// Each Set method keeps the flag, the prop's state and its god ray in step. Passing false
		/// creates a ray and passing true removes it.
		/// </summary>
		private void SetTableReturned(bool isReturned)
		{
			if (isReturned)
			{
				this._table.ReturnTable(this._tableNormalPosition);
				this._tableReturned = true;
				if (this._tableGodRay != null)
				{
					this._tableGodRay.FadeAndDestroy();
					this._tableGodRay = null;
				}
			}
			else
			{
				this._table.FlipTable(this._tableTippedPosition);
				this._tableReturned = false;
				// The ray is created after the flip, so it appears at the tipped position.
				this._tableGodRay = this._godRayFactory.Create(this._table.transform.position);
			}
		}

		private void SetChairReturned(bool isReturned)
		{
			if (isReturned)
			{
				this._chair.ReturnChair(this._chairNormalPosition);
				this._chairReturned = true;
				if (this._chairGodRay != null)
				{
					this._chairGodRay.FadeAndDestroy();
					this._chairGodRay = null;
				}
			}
			else
			{
				this._chair.FlipChair(this._chairTippedPosition);
				this._chairReturned = false;
				this._chairGodRay = this._godRayFactory.Create(this._chair.transform.position);
			}
		}

		private void SetTentFixed(bool isFixed)
		{
			if (isFixed)
			{
				this._tent.WreckTent(false);
				this._tentFixed = true;
				if (this._tentGodRay != null)
				{
					this._tentGodRay.FadeAndDestroy();
					this._tentGodRay = null;
				}
			}
			else
			{
				this._tent.WreckTent(true);
				this._tentFixed = false;
				this._tentGodRay = this._godRayFactory.Create(this._tent.transform.position);
			}
		}

		// Because the tent animates over a few frames until it is no longer wrecked,
		// we need to poll this rather than checking at the clicked event.
		private void CheckTentFixed()
		{
			// Only the flag and the ray change here. The tent is not reset via WreckTent.
			if (!this._tent.IsWrecked)
			{
				this._tentFixed = true;
				if (this._tentGodRay != null)
				{
					this._tentGodRay.FadeAndDestroy();
					this._tentGodRay = null;
				}
			}
		}
	}
}
