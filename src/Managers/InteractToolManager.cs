/*
 * Runs the plain interact tool, which adds to the base manager only by restoring the base tooltips
 * when it is shown.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Objects;
using Zenject;

namespace Flutter.Managers
{
	public class InteractToolManager : ManagerBase
	{
		[Inject]
		public void Initialise(PlayerRoot player, GlobalSettings settings, GvrArmModel armModel)
		{
			InitialiseBase(UITool.Interact, player, settings, armModel);
		}

		public override void OnVisibilityChanged(bool isActive)
		{
			base.OnVisibilityChanged(isActive);
			
			// The base visibility handling runs first, and then the tool manager's default
			// tooltips are restored.
			if (isActive)
			{
				_toolManager.SetBaseTooltips();
			}
		}
	}
}
