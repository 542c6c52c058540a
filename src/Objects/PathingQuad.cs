/*
 * Marks an area on the map as a teleport destination tagged with a map location; it shows the
 * teleport pointer, accepts only the teleport tool and hides its own mesh on start.
 */
using Flutter.Interaction;
using UnityEngine;
using Flutter.Enums;

namespace Flutter.Objects
{
	/// <summary>
	/// Defines pathing for teleportation on the map
	/// </summary>
	public class PathingQuad : TargetableObjectBase
	{
		[Tooltip("The location where this PathingQuad exists")]
		public MapLocations MapLocation;

		/// <summary>
		/// Defaults to true, so each quad starts blocked unless the scene or code clears it.
		/// </summary>
		[Tooltip("Optionally block the path (can be enabled programmatically)")]
		public bool IsBlocked = true;

		private MeshRenderer _meshRenderer;

		public override UIPointerType PointerType
		{
			get { return UIPointerType.Teleport; }
		}

		public override bool ToolCanInteract(UITool tool)
		{
			return tool == Enums.UITool.Teleport;
		}
		
		protected override void Start()
		{
			base.Start();
			_meshRenderer = GetComponent<MeshRenderer>();

			// Hide the game object;
			if (_meshRenderer != null)
			{
				_meshRenderer.enabled = false;
			}
		}
	}
}
