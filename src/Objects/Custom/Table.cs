using UnityEngine;
using Flutter.Interaction;
using Zenject;

namespace Flutter.Objects.Custom
{
	/// <summary>
	/// Handles interaction with the table, allowing user to flip the table
	/// </summary>
	[RequireComponent(typeof(HingeJoint))]
	[RequireComponent(typeof(DragableObject))]
	public class Table : CampingGear
	{
		private DragableObject _dragable;
		private Rigidbody _rigidbody;
		
		//Table colliders that the tent should ignore
		private Collider[] _colliders;

		[Inject]
		private void Initialise()
		{
			_dragable = GetComponent<DragableObject>();
			_rigidbody = GetComponent<Rigidbody>();
			// Only colliders on this game object are collected, not those on children.
			_colliders = GetComponents<Collider>();

			// The table starts locked: it is kinematic, has no gravity and cannot be dragged until
			// it is flipped.
			LockTable(true);
		}

		/// <summary>
		/// Locks or unlocks the table, which disables and enables the dragable component
		/// </summary>
		/// <param name="isLocked">True to lock, false to unlock</param>
		public void LockTable(bool isLocked)
		{
			// Turning off targeting is what stops a locked table from being dragged.
			_dragable.IsTargetable = !isLocked;

			//If table is not locked, force gravity when user releases the table
			_rigidbody.useGravity = !isLocked;

			//If the table is locked, force its postion to not wobble with the spring friction
			_rigidbody.isKinematic = isLocked;
		}

		/// <summary>
		/// Returns the table to it's normal position immediately, and sets it as locked
		/// </summary>
		/// <param name="normalPosition">The normal or initial position of the table</param>
		public void ReturnTable(Transform normalPosition)
		{
			// The transform is set directly, so this is a snap with no physics travel. It is
			// locked afterwards so it stays put.
			transform.SetPositionAndRotation(normalPosition.position, normalPosition.rotation);

			LockTable(true);
		}

		/// <summary>
		/// Flips the table immediately to it's overturned position, and sets it as unlocked
		/// </summary>
		/// <param name="flippedPosition">The flipped position of the table</param>
		public void FlipTable(Transform flippedPosition)
		{
			transform.SetPositionAndRotation(flippedPosition.position, flippedPosition.rotation);

			// Unlocking after the snap makes the table fall and become draggable from its flipped
			// pose.
			LockTable(false);
		}

		/// <summary>
		/// When the table hits the tent, do not collide with the tent (it is hard to see when it is against the tent)
		/// </summary>
		/// <param name="collision">Physics collision data</param>
		private void OnCollisionEnter(Collision collision)
		{
			//Get the collision object name
			string colObjName = collision.gameObject.name;

			//Switch based on the collision object name, ignoring collisions with the tent and ground
			switch (colObjName)
			{
				// Matching is by exact game object name, so renaming these objects in the scene
				// stops the ignore. Once set, the ignore lasts for this pair for good.
				case "QuestNodeTent":
				case "TentAttration":
				case "Big_rock (2)":
					foreach (Collider ignoreCol in _colliders)
					{
						Physics.IgnoreCollision(collision.collider, ignoreCol);
					}
					break;
			}
		}
	}
}
