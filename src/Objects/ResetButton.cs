/*
 * Loads the exit scene when clicked, after the base click handling has run.
 */
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects
{
	public class ResetButton : ClickableObject
	{
		[Inject]
		SceneChanger _sceneChanger;

		public override void OnTargetClick()
		{
			base.OnTargetClick();

			_sceneChanger.LoadExitScene();
		}
	}
}
