using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects.Custom
{
	/// <summary>
	/// Sets position and rotation of the player to this object, which is usually set at in front of a table
	/// </summary>
	public class MoveTarget : ClickableObject
	{
		#region Fields

		/// <summary>
		/// These references are set by injection and used on click, so clicking before injection
		/// would fail.
		/// </summary>
		private TeleportManager _teleportManager;
		private ToolManager _toolManager;
		private GlobalSettings _settings;

		public float MoveRotation;

		#endregion

		#region Properties

		public override Enums.UIPointerType PointerType
		{
			get { return UIPointerType.Interact; }
		}

		#endregion

		#region Events

		/// <summary>
		/// The method used to handle the OnMoveTargetTeleport action
		/// </summary>
		public delegate void MoveTargetTeleport();

		/// <summary>
		/// When set, this event is called when the player has completed moving on to this target
		/// </summary>
		public event MoveTargetTeleport OnMoveTargetTeleport;
		#endregion
		
		protected override void Start()
		{
			base.Start();
			PointerColor = Color.cyan;
		}

		[Inject]
		public void Initialise(TeleportManager teleportManager, ToolManager toolManager, GlobalSettings settings)
		{
			_teleportManager = teleportManager;
			_toolManager = toolManager;
			_settings = settings;
		}

		private bool IsMoveAllowed
		{
			get
			{
				// Checking for the Teleport tool gates both clicking and targeting, whichever tool
				// is actually held.
				return _toolManager.AvailableTools.Contains(UITool.Teleport);
			}
		}

		/// <summary>
		/// Moves the player to this target
		/// </summary>
		public override void OnTargetClick()
		{
			if (IsMoveAllowed)
			{
				//get the head position, and remove vertical movement to prevent ending in the table
				var headPosition = transform.position;
				// Lowers the point by a third of the player height before handing it on. For
				// example, PlayerHeight 1.8 lowers it by about 0.59 units.
				headPosition -= Vector3.up * _settings.PlayerHeight * 0.33f;

				_teleportManager.MovePlayer(headPosition, MoveRotation);

				// Subscribers are told only after the move has been requested. With no
				// subscribers, nothing is raised.
				if (OnMoveTargetTeleport != null)
					OnMoveTargetTeleport();

				// The base click runs only when the move was allowed. A refused click has no
				// effect at all.
				base.OnTargetClick();
			}
		}

		public override bool ToolCanInteract(Enums.UITool tool)
		{
			// Both must hold. A tool the base accepts is still refused while Teleport is
			// unavailable.
			return IsMoveAllowed && base.ToolCanInteract(tool);
		}
	}
}
