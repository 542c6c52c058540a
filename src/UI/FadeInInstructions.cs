/*
 * Fades two controller instruction images and their text labels from transparent to white once,
 * FadeDelay seconds after start. Awake finds the four UI elements by child name, and Start
 * launches the coroutine. The coroutine blanks all four at once, so nothing shows during the
 * delay.
 */
using System.Collections;
using Flutter.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Flutter.UI
{
    public class FadeInInstructions : MonoBehaviour
    {
        /// <summary>
        /// Delay in seconds before the fade begins; the inspector slider keeps it between 1 and 5.
        /// </summary>
        [Range(1f, 5f)]
        public float FadeDelay;

        private Image _leftControllerImage;
        private Image _rightControllerImage;
        private Text _leftControllerText;
        private Text _rightControllerText;
         
        private void Awake()
        {
            _leftControllerImage = transform.SearchForNamedChild<Image>("LeftController");
            _rightControllerImage = transform.SearchForNamedChild<Image>("RightController");
            // Each text label is looked up under its own controller image, so the two labels can
            // share the name Text.
            _leftControllerText = _leftControllerImage.transform.SearchForNamedChild<Text>("Text");
            _rightControllerText = _rightControllerImage.transform.SearchForNamedChild<Text>("Text");
        }

        private void Start()
        {
            StartCoroutine(FadeInElementsAfterDelay(FadeDelay));
        }

        private IEnumerator FadeInElementsAfterDelay(float fadeDelay)
        {
            Color clearColor = Color.clear;
            Color whiteColor = Color.white;

            _leftControllerImage.color = clearColor;
            _leftControllerText.color = clearColor;

            _rightControllerImage.color = clearColor;
            _rightControllerText.color = clearColor;

            yield return new WaitForSeconds(fadeDelay);

            var waitTime = new WaitForSeconds(.05f);

            // Steps t by 0.05 every 0.05 s, about 21 steps or roughly one second. The 1.01 bound
            // lets the step near t = 1 run despite float drift, and the lines after the loop pin
            // the exact white.
            for (float t = 0; t < 1.01f; t += .05f)
            {
                _leftControllerImage.color = Color.Lerp(clearColor, whiteColor, t);
                _leftControllerText.color = Color.Lerp(clearColor, whiteColor, t);

                _rightControllerImage.color = Color.Lerp(clearColor, whiteColor, t);
                _rightControllerText.color = Color.Lerp(clearColor, whiteColor, t);

                yield return waitTime;
            }

            _leftControllerImage.color = whiteColor;
            _leftControllerText.color = whiteColor;

            _rightControllerImage.color = whiteColor;
            _rightControllerText.color = whiteColor;
        }
    }
}
