/*
 * Finds the toucan's controller by child name in Awake and shows or hides it on request.
 */
using Flutter.Extensions;
using UnityEngine;

namespace Flutter.Characters.Toucan
{
	public class ToucanRoot : MonoBehaviour
	{
		private ToucanController _toucanController;

		private void Awake ()
		{
			_toucanController = transform.SearchForNamedChild<ToucanController> ("ToucanController");
		}

		public void ShowToucan (bool isVisible)
		{
			Debug.LogFormat ("Setting Toucan {0}", (isVisible) ? "Visible" : "Hidden");
			// After the visibility change the AI is set to Unsure, so its next Tick chooses a
			// fresh action.
			_toucanController.gameObject.SetActive (isVisible);
			(_toucanController.AI as ToucanAI).SetUnsure ();
		}
	}
}
