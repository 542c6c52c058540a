/*
 * A journal button that only the book tool can click. Each click sets the journal's current page
 * ID to "Settings" and then asks the journal to flip the page.
 */
using Flutter.Enums;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.UI.Journal
{
    public class JournalSettingsButton : ClickableObject
    {
        private JournalManager _journalManager;

        [Inject]
        public void Initalise(JournalManager journalManager)
        {
            _journalManager = journalManager;
        }

        public override bool ToolCanInteract(UITool tool)
        {
            return tool.Equals(UITool.Book);
        }

        public override void OnTargetClick()
        {
            _journalManager.SetCurrentPageID("Settings");
            _journalManager.FlipPage();
        }
    }
}
