/*
 * Sets the end-of-day header text to the given day number.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Flutter.UI
{
    public class EndOfDayCanvas : MonoBehaviour
    {
        Text _headerText;
        
        public void SetText (int day)
        {
            if(_headerText == null)
            {
                // Found lazily on first use. For day 3 the header reads "End of Day 3".
                _headerText = transform.Find("Header").GetComponent<Text>();
            }

            _headerText.text = "End of Day " + day;
        }
    }
}
