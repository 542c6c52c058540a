/*
 * Shows a "Day N" title card between two screen fades, then returns the player to a teleport
 * point. The constructor finds the Header text under the player's StartOfDayScreen and blanks it.
 * OnActive resets completion, closes the tent door on any day but day 1, and runs FadeInDay2 on
 * the player. During the first fade the player is parked far below and the card is placed in front
 * of the camera. During the second the player moves to the teleport point and the card is hidden.
 * A restored quest skips the card and only teleports.
 */
using UnityEngine;
using Flutter.Managers;
using UnityEngine.UI;
using System.Collections;
using Flutter.UI;
using Flutter.Objects.Custom;
using Flutter.Extensions;

namespace Flutter.Quest
{
	public class QuestDisplayDayIntro : QuestNode
	{
		private readonly Objects.PlayerRoot _player;
		private readonly Text _startOfDayText;
		private readonly FadeToBlack _screenFade;
		private readonly TeleportManager _teleportManager;
		private readonly Transform _teleportPoint;
		private readonly TentObject _tent;
		/// <summary>
		/// This is set only by the completion callback of the second fade.
		/// </summary>
		private bool _isComplete;

		public QuestDisplayDayIntro(string id, int day, Objects.PlayerRoot player, FadeToBlack screenFade, TeleportManager teleportManager, Transform teleportPoint, TentObject tent) : base(id, day)
		{
			this._player = player;
			this._startOfDayText = this._player.transform.SearchForNamedChild("StartOfDayScreen", false).SearchForNamedChild<Text>("Header", false);
			this._startOfDayText.text = string.Empty;
			this._screenFade = screenFade;
			this._teleportManager = teleportManager;
			this._teleportPoint = teleportPoint;
			this._tent = tent;
		}

		public override void OnActive()
		{
			this._isComplete = false;

			// On day 1 the tent door is left alone, and a null tent is skipped.
			if (this._tent != null && this.Day != 1)
			{
				this._tent.OpenTentDoor(false);
			}

			// The coroutine runs on the player because the quest node cannot host one.
			this._player.StartCoroutine(FadeInDay2());
		}

		private IEnumerator FadeInDay2()
		{
			yield return this._screenFade.EnumerateFadeForAction(true, true, delegate
			{
				// The player is parked at y = -5000 with 0 yaw while the card is shown.
				this._teleportManager.MovePlayer(new Vector3(0, -5000f, 0), 0.0f);
				this._startOfDayText.transform.parent.gameObject.SetActive(true);

				this._startOfDayText.text = $"Day {this.Day}";
				// The card sits 0.75 units along the camera's forward direction and is turned 180°
				// about Y from it, so the text faces the viewer.
				this._startOfDayText.transform.parent.localPosition = (this._player.LocalCameraForwardAngle * Vector3.forward) * 0.75f;
				this._startOfDayText.transform.parent.localRotation = (this._player.LocalCameraForwardAngle * Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f)));
			}, delegate { }, 0f, "QuestDisplayIntro ShowDay");

			yield return this._screenFade.EnumerateFadeForAction(true, true, delegate
			{ 
				// Only the teleport point's yaw is used; its pitch and roll are ignored.
				this._teleportManager.MovePlayer(this._teleportPoint.position, this._teleportPoint.rotation.eulerAngles.y);
				this._startOfDayText.transform.parent.gameObject.SetActive(false);
			}, delegate
			{
				// Completion is set here rather than after the yield, so it follows the fade's own
				// completion callback.
				this._isComplete = true;
			}, 0f, "QuestDisplayIntro Back To Game");
		}

		private IEnumerator FadeInDay()
		{
			WaitForSeconds wait = new WaitForSeconds(0.05f);
			WaitForSeconds waitShowText = new WaitForSeconds(1.0f);
			yield return wait;

			this._teleportManager.MovePlayer(new Vector3(0, -5000f, 0), 0.0f);
			this._startOfDayText.transform.parent.gameObject.SetActive(true);

			this._startOfDayText.color = Color.clear;
			this._startOfDayText.text = $"Day {this.Day}";
			this._startOfDayText.transform.parent.localPosition = (this._player.LocalCameraForwardAngle * Vector3.forward) * 0.75f;
			this._startOfDayText.transform.parent.localRotation = (this._player.LocalCameraForwardAngle * Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f)));
			var t = 0f;
			while (t < 1f)
			{
				this._startOfDayText.color = Color.Lerp(Color.clear, Color.white, t);
				t += 0.025f;
				yield return wait;
			}

			t = 0;
			yield return waitShowText;
			while (t < 1f)
			{
				this._startOfDayText.color = Color.Lerp(Color.white, Color.clear, t);
				t += 0.025f;
				yield return wait;
			}

			yield return this._player.StartCoroutine(this._screenFade.EnumerateFadeForAction(true, true, delegate
			{
				this._teleportManager.MovePlayer(this._teleportPoint.position, this._teleportPoint.rotation.eulerAngles.y);
				this._isComplete = true;
			}, null, 0f, string.Empty));
		}

		public override bool CheckCompleted()
		{
			return this._isComplete;
		}

		public override void OnCompleteDeserialise()
		{
			// This uses the same move as the end of the sequence, with no fade and no card.
			this._teleportManager.MovePlayer(this._teleportPoint.position, this._teleportPoint.rotation.eulerAngles.y);
		}
	}
}
