/*
 * A bookmark variant that stays visible only while NewCapybaraInfo is set, because enabling it
 * with the flag false hides it again. A click skips the base click handling and opens the capybara
 * diary page for the current day, so day 3 gives "DiaryCapybara3".
 */
using Flutter.Data;
using Flutter.Managers;
using UnityEngine;

namespace Flutter.UI.Journal
{
	public class CapybaraBookmark : Bookmark
	{
		public bool NewCapybaraInfo { get; set; }

		private WorldData _worldData;

		[Zenject.Inject]
		private void Initialise(JournalManager journalManager, HintText.Factory hintTextFactory, WorldData worldData)
		{
			_worldData = worldData;
		}

		public void OnEnable()
		{
			if (!NewCapybaraInfo)
			{
				gameObject.SetActive(false);
			}
		}

		public void Enable(bool enable)
		{
			gameObject.SetActive(enable);
		}

		public override void OnTargetClick()
		{
			_journalManager.ChangePageTo("DiaryCapybara" + _worldData.CurrentDay);
		}
	}
}
