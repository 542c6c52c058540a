using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects
{
	/// <summary>
	/// Have opposing collision objects interact with the AudioController to play sounds based off of collision angle and force
	/// </summary>
	public class SoundCollisionObject : MonoBehaviour
	{	
		public ObjectMaterial ObjectMaterial;

		private AudioController _audioController;
		protected bool _isDragableObject;
		protected DragableObject _dragable;

		public bool IsDragging
		{
			get
			{
				// Objects with no DragableObject never count as dragging. Falling counts the same
				// as dragging.
				return _isDragableObject && (_dragable.IsDragging || _dragable.IsFalling);
			}
		}

		[Inject]
		// ReSharper disable once UnusedMember.Local
		// Dependency Injection
		void Initialise(AudioController audioController)
		{
			_audioController = audioController;
		}

		protected virtual void Awake()
		{
			_dragable = GetComponent<DragableObject>();
			// This is cached in Awake, so IsDragging must not be used before Awake has run.
			_isDragableObject = _dragable != null;
		}

		//Not using OnCollisionEnter so we can have "ghost" colliders under our tent poles
		//Trigger Collisions have an Is Trigger Bool in their Physic Box Collider.
		private void OnTriggerEnter(Collider otherCollider)
		{
			//Check the gameObject we collided with, if it's a PhysicsSound gameObject, play a sound
			SoundCollisionObject otherCollisionObject = otherCollider.GetComponent<SoundCollisionObject>();

			//If the otherCollisionObject is dragging and is touching our physice otherCollider, we play a sound
			if (otherCollisionObject != null && otherCollisionObject.IsDragging && _audioController != null)
			{
				// The dragging object is passed first. The sound plays at that object's position,
				// not at the contact point.
				_audioController.PlayCollisionAudio(otherCollisionObject, this, otherCollisionObject.transform.position);
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (IsDragging)
			{
				// Only the first contact is used, for both the other collider and the sound
				// position.
				Collider otherCollider = collision.contacts[0].otherCollider;
				SoundCollisionObject otherCollisionObject = otherCollider.GetComponent<SoundCollisionObject>();

				if (otherCollisionObject != null && _audioController != null)
				{
					// Here this object is the one moving, so it is passed first.
					_audioController.PlayCollisionAudio(this, otherCollisionObject, collision.contacts[0].point);
				}
			}
		}
	}
}
