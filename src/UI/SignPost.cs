using UnityEngine;
using UnityEngine.UI;

namespace Flutter.UI
{
    /// <summary>
    /// A debug sign: shows a text on the Text below it.
    /// </summary>
    public class SignPost : MonoBehaviour
    {
        public void SetText(string text)
        {
            // Includes inactive children, so the text is set even while the sign is hidden.
            GetComponentInChildren<Text>(true).text = text;
        }
    }
}
