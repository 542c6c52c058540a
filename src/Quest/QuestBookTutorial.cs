/*
 * Runs a timed book tutorial as a coroutine hosted on the player. The coroutine shows the
 * interact, swipe and dismiss steps in turn. Event handlers only set flags and fade the current
 * hint, and the coroutine checks those flags every 0.1 s before moving on. Tool switching is
 * locked from activation until the last step, then the Interact tool is forced. CheckCompleted
 * turns true only once the sequence has run to that point.
 */
using System.Collections;
using UnityEngine;
using Flutter.UI;
using Flutter.Managers;
using Flutter.Enums;
using Flutter.Objects;
using Flutter.Data;

namespace Flutter.Quest
{
	public class QuestBookTutorial : QuestNode
	{
		private readonly JournalModel _journalModel;
		private readonly JournalManager _journalManager;
		private readonly ToolManager _toolManager;
		private readonly HintUI _hintUI;
		private readonly PointerManager _pointerManager;
		private readonly PlayerRoot _player;
		private readonly BookInstructions _bookInstructions;
		private readonly WorldData _worldData;
		private readonly ButterflyInstance _butterfly;

		/// <summary>
		/// Set by the event handlers and read by the coroutine. OnActive resets them so that
		/// reactivating the quest starts from a clean state.
		/// </summary>
		private bool _pageFlipped;
		private bool _touchClicked;
		private bool _appClicked;
		private bool _questCompleted;

		public QuestBookTutorial(string id, int day, JournalManager journalManager, JournalModel journalModel, HintUI hintUI, PointerManager pointerManager, ToolManager toolManager, PlayerRoot player, WorldData worldData, ButterflyInstance butterfly) : base(id, day)
		{
			_journalModel = journalModel;
			_journalManager = journalManager;
			_toolManager = toolManager;
			_hintUI = hintUI;
			_pointerManager = pointerManager;
			_player = player;
			_bookInstructions = _journalModel.BookInstructions;
			_worldData = worldData;
			_butterfly = butterfly;
		}

		public override void OnActive()
		{
			_touchClicked = false;
			_pageFlipped = false;
			_appClicked = false;
			_questCompleted = false;
			// The coroutine's first action is a 3 s wait, so the rest of OnActive has run before
			// the book appears.
			_player.StartCoroutine(BookDiscoverySequence());
			_worldData.BookHasBeenPickedUp = false;
			_toolManager.EnableUserToolChanges(false);
			// Swiping stays off until the swipe step sets it true again.
			_journalManager.InitialSwipe = false;
			base.OnActive();
		}

		public override void OnComplete()
		{
			_journalManager.InitialSwipe = true;
			base.OnComplete();
		}

		private IEnumerator BookDiscoverySequence()
		{
			// One wait object is shared by every polling loop, so polling does not allocate a new
			// one each time.
			WaitForSeconds waitInterval = new WaitForSeconds(0.1f);

			yield return new WaitForSeconds(3.0f);
			_toolManager.SetCurrentTool(UITool.Book, false);
			_journalModel.ShouldRender(true);
			_bookInstructions.ShowInteractInstruction(true);
			_pointerManager.OnTouchpadClick += HandleOnTouchPadClick;

			yield return new WaitForSeconds(5.0f);
			// Hint if player has never clicked the touchpad to pick up the book
			if ((_journalManager.GetDiaryState("DiaryIntro1") & DiaryEntryState.FirstPageEntered) != DiaryEntryState.FirstPageEntered)
			{
				_hintUI.DisplayHint("HINT_INTERACT", false, new Vector3(0.08f, 0.02f, 0.045f), 0f, false, true);
				// This has no timeout. It ends only when HandleOnTouchPadClick sets the flag.
				while (!_touchClicked)
				{
					yield return waitInterval;
				}
			}

			_bookInstructions.ShowInteractInstruction(true);
			// Unsubscribing here stops later touchpad clicks from fading the swipe and dismiss
			// hints.
			_pointerManager.OnTouchpadClick -= HandleOnTouchPadClick;
			yield return new WaitForSeconds(8.0f);

			_journalManager.InitialSwipe = true;
			_hintUI.DisplayHint("HINT_SWIPE", false, new Vector3(0.13f, 0.02f, 0.048f), 0f, false, false);
			_bookInstructions.ShowSwipeInstruction(true);
			_journalModel.OnFlipPageEnd += HandlePageFlip;

			while (!_pageFlipped)
			{
				yield return waitInterval;
			}

			_journalModel.OnFlipPageEnd -= HandlePageFlip;

			// This waits, with no timeout, until BlueMorpho has FactRecorded in the journal.
			while (!_journalManager.IsButterflyDocumented("BlueMorpho", ButterflyDocumentationState.FactRecorded))
			{
				yield return waitInterval;
			}

			yield return new WaitForSeconds(5.0f);
			_hintUI.DisplayHint("HINT_DISMISS", false, new Vector3(-0.02f, 0.05f, 0.0041f), 0f, false, false);
			_bookInstructions.ShowDismissInstruction(true);
			_pointerManager.OnAppButtonClick += HandleOnAppButtonClicked;

			while (!_appClicked)
			{
				yield return waitInterval;
			}
			_pointerManager.OnAppButtonClick -= HandleOnAppButtonClicked;

			// Tool changes are enabled again before Interact is forced. From this point
			// CheckCompleted returns true.
			_toolManager.EnableUserToolChanges(true);
			_questCompleted = true;
			_toolManager.SetCurrentTool(UITool.Interact, false);
			yield return waitInterval;
			_hintUI.DisplayHint("JOURNAL_DISCOVERY", true, null, 1f, false, false);
		}

		private void HandleOnAppButtonClicked()
		{
			_appClicked = true;
			// The butterfly is optional; when it is null only the hint fades.
			if (_butterfly != null)
			{
				_butterfly.Controller.AI.ForceTakeoff();
			}
			_hintUI.FadeOut(true);
		}

		private bool HandleOnTouchPadClick()
		{
			_touchClicked = true;
			_hintUI.FadeOut(false);
			return false;
		}

		private void HandlePageFlip()
		{
			_hintUI.FadeOut(false);
			_pageFlipped = true;
		}

		public override bool CheckCompleted()
		{
			return _questCompleted;
		}
	}
}
