using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects.Custom
{
	/// <summary>
	/// Shows the target move icon when mousing over ground
	/// </summary>
	[RequireComponent(typeof(MoveTarget))]
	public class MoveTargetMouseOver : TargetableObjectBase
	{
		private MoveTarget _moveTarget;
		private TeleportManager _teleportManager;
		private Vector3 _iconPosition;
		private PlayerRoot _player;

		[Inject]
		public void Initialise(TeleportManager teleportManager, PlayerRoot player)
		{
			_teleportManager = teleportManager;
			_moveTarget = GetComponent<MoveTarget>();
			// The icon position is fixed at injection. Moving this object later does not move the
			// icon.
			_iconPosition = transform.position + Vector3.up * 0.65f;
			_player = player;
		}

		/// <summary>
		/// When a user mouses over the ground, show the move icon
		/// </summary>
		public override void OnTargetEnter()
		{
			_teleportManager.TeleportPointer.SetTarget(_iconPosition, false);
			// The pointer yaw is the target yaw plus the current head offset from the body. For
			// example, 90 plus 15 gives 105.
			_teleportManager.TeleportPointer.SetTargetRotation(_moveTarget.MoveRotation + _player.HeadRotationDelta, false);
			_teleportManager.ShowPointer(true);
		}

		/// <summary>
		/// When the user mouses off, remove the move icon
		/// </summary>
		public override void OnTargetExit()
		{
			// Exiting resets the target to the world origin and leaves ShowPointer untouched.
			_teleportManager.TeleportPointer.SetTarget(Vector3.zero, false);
		}


		public override bool ToolCanInteract(UITool tool)
		{
			// Only the Interact tool shows the icon, even though the click itself depends on
			// Teleport being available.
			return tool == UITool.Interact;
		}
	}
}
