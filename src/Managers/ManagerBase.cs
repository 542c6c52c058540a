/*
 * Base for tool managers: subclasses call InitialiseBase to store their tool type, player,
 * settings and arm model, and a ToolManager is attached separately through RegisterToolManager.
 * The input hooks do nothing and return false unless overridden. The raycast helpers build the aim
 * origin, range and mask from the stored references, so InitialiseBase must run before they are
 * used.
 */
using UnityEngine;
using Flutter.Objects;
using Flutter.Enums;

namespace Flutter.Managers
{
	public abstract class ManagerBase
	{
		protected UITool 				_toolType;				// The type of tool
		protected PlayerRoot 			_player;				// The player root
		protected GvrArmModel 			_armModel;				// The arm model for offsets from head
		protected GlobalSettings		_settings;				// Global settings
		protected ToolManager			_toolManager;			// The controlling tool manager

		public UITool ToolType => _toolType;

		public void RegisterToolManager(ToolManager toolManager)
		{
			_toolManager = toolManager;
		}
		protected void InitialiseBase(UITool toolType, PlayerRoot player, GlobalSettings settings, GvrArmModel armModel)
		{
			_settings = settings;
			_toolType = toolType;
			_player = player;
			_armModel = armModel;
		}
		public virtual void OnVisibilityChanged(bool isActive) { }
		public virtual void UpdatePositionAndRotation(Vector3 playerPosition, Vector3 controllerPosition, Quaternion playerRotation, Quaternion controllerRotation) { }
		public virtual bool OnVerticalSwipe(bool swipeUp) => false;
		public virtual bool OnHorizontalSwipe(bool swipeLeft) => false;
		public virtual bool OnClick() => false;
		public virtual bool OnTouch(bool isTouching, Vector2 position) => false;
		public virtual bool OnTouchPosition(Vector2 position) => false;
		public virtual bool AppButtonChanged(bool isDown) => false;
		public virtual Vector3 GetRotationCentrePoint() 
		{
			// Rotates the arm model's head-relative controller offset into the player's frame and
			// adds the player's position, giving a point in world space.
			return _player.transform.position + (_player.transform.rotation * _armModel.ControllerPositionFromHead);
		}
		public virtual float GetRaycastDistance()
		{
			return _settings.MaxRaycastDistance;
		}
		/// <summary>
		/// ~16 clears bit 4, so the mask covers every layer except layer 4.
		/// </summary>
		public virtual LayerMask GetRaycastMask() { return ~16; }
		public override string ToString()
		{
			return $"ToolManager({_toolType})";
		}
	}
}
