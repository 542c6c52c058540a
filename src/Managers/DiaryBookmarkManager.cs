/*
 * Shows one diary bookmark per day reached so far and turns a bookmark click into a flip to that
 * day's diary index page. Bookmarks are collected from child components on injection, and each is
 * given this manager so it can report clicks back through OnClick.
 */
using Flutter.Data;
using Flutter.Extensions;
using Flutter.UI.Journal;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.Managers
{
    public class DiaryBookmarkManager : MonoBehaviour
    {
        /// <summary>
        /// Overwritten by the number of Bookmark children found in GetBookmarks.
        /// </summary>
        private int _numBookMarks = 3;

        private Text[] _labels;
        private Bookmark[] _bookMarkScripts;

        private JournalManager _journalManager;
        private WorldData _worldData;

        [Inject]
        public void Initialise(WorldData worldData, JournalManager journalManager)
        {
            _worldData = worldData;
            _journalManager = journalManager;
            GetBookmarks();
        }

        private void GetBookmarks()
        {
            // Without an includeInactive argument this finds only active children, so bookmarks
            // disabled at injection are left out.
            _bookMarkScripts = GetComponentsInChildren<Bookmark>();
            _numBookMarks = _bookMarkScripts.Length;
            _labels = new Text[_numBookMarks];
            for (int i = 0; i < _numBookMarks; i++)
            {
                var bookmarkScript = _bookMarkScripts[i];
                // Each label is the child named "Text" under its bookmark.
                _labels[i] = bookmarkScript.transform.SearchForNamedChild<Text>("Text");
                bookmarkScript.AttachMananger(this);
            }
        }

        public void InitialiseBookmarks()
        {
            for (var i = 0; i < _numBookMarks; i++)
            {
                // Bookmarks map to days from index 0, so on day 2 indices 0 and 1 show and the
                // rest are hidden.
                if (i < _worldData.CurrentDay)
                {
                    _bookMarkScripts[i].gameObject.SetActive(true);
                }
                else
                    _bookMarkScripts[i].gameObject.SetActive(false);
            }   
        }

        private void DisableButtons()
        {
            for (var i = 0; i < _numBookMarks; i++)
            {
                _bookMarkScripts[i].gameObject.SetActive(false);
            }
        }

        public void OnClick(int Day)
        {
            // Page names join the prefix and the day, so 3 gives "DiaryIndex3". The target page is
            // set before the flip.
            _journalManager.ChangePageTo("DiaryIndex" + Day); 
            _journalManager.FlipPage();
        }
    }
}
