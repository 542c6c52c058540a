/*
 * A button that, when clicked with the book tool, sets the current journal page to the credits
 * page and flips to it. It subscribes to the model's book state changes in Initalise and is
 * targetable in every state except JournalOpen.
 */
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;

namespace Flutter.UI.Journal
{
	public class JournalCreditsButton : ClickableObject
	{
		private JournalManager _journalManager;
		private JournalModel _journalModel;

		[Zenject.Inject]
		public void Initalise(JournalManager journalManager, JournalModel journalModel)
		{
			_journalManager = journalManager;
			_journalModel = journalModel;
			_journalModel.OnBookStateChanged += HandleBookStateChanged;
		}

		private void HandleBookStateChanged(BookAnimationState state)
		{
			IsTargetable = (state != BookAnimationState.JournalOpen);
		}

		public override bool ToolCanInteract(UITool tool)
		{
			return tool == UITool.Book;
		}

		public override void OnTargetClick()
		{
			_journalManager.SetCurrentPageID("CreditsRunaway");
			_journalManager.FlipPage();
		}
	}
}
