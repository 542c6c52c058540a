/*
 * Toucan AnimalController: Awake builds its ToucanAI from the PlayerRoot and WorldData that
 * Zenject passes to Initialise, and finds the Animator on the child named ToucanAnimations, which
 * the posture handler drives.
 */
using Flutter.Data;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Objects;
using UnityEngine;
using Zenject;

namespace Flutter.Characters.Toucan
{
	public class ToucanController : AnimalController
	{
		public Animator Animator {
			get {
				return _animator;
			}
		}

		public bool InterruptMove { get; set; }

		public override AnimalTypes CharacterType {
			get {
				return AnimalTypes.Toucan;
			}
		}

		[Inject]
		private void Initialise (PlayerRoot playerRoot, WorldData worldData)
		{
			_playerRoot = playerRoot;
			_worldData = worldData;
		}

		protected override void Awake ()
		{
			// The private DebugToucanAI flag is copied into the AI, whose setter passes it on to
			// the posture handler.
			this.AI = new ToucanAI (this, _playerRoot, _worldData) { DebugToucanAI = this.DebugToucanAI };
			_animator = transform.SearchForNamedChild<Animator> ("ToucanAnimations");
		}

		public void WarpToPoint (Transform destination)
		{
			Debug.LogFormat ("Toucan Warping to point {0}", destination.position);
			transform.SetPositionAndRotation (destination.position, destination.rotation);
		}

		private Animator _animator;
		private bool DebugToucanAI;
		private PlayerRoot _playerRoot;
		private WorldData _worldData;
	}
}
