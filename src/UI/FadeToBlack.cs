using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Flutter.UI
{
    /// <summary>
    /// Fades the view (the main camera's) to black, runs an action while it is black, then fades back.
    /// </summary>
    public class FadeToBlack : MonoBehaviour
    {
        private const float DefaultFadeTime = 0.5f;

        [Tooltip("The full-view image drawn black while fading (optional)")]
        public Image FadeImage;

        private float _blackness;

        /// <summary>
        /// Starts <see cref="EnumerateFadeForAction"/> on this object.
        /// </summary>
        public void StartFadeForActionCoroutine(bool isFadeIn, bool immediateFadeSet, Action actionImmediate, Action actionPostFade = null,
            float duration = DefaultFadeTime, string curve = "", float fadeInTime = DefaultFadeTime)
        {
            StartCoroutine(EnumerateFadeForAction(isFadeIn, immediateFadeSet, actionImmediate, actionPostFade, duration, curve, fadeInTime));
        }

        /// <summary>
        /// Fades to black over <paramref name="fadeInTime"/> (or, if not <paramref name="isFadeIn"/>, turns black at once),
        /// runs <paramref name="actionImmediate"/> while black, then (if <paramref name="immediateFadeSet"/>) fades back
        /// over <paramref name="duration"/> and runs <paramref name="actionPostFade"/>; otherwise it stays black.
        /// </summary>
        /// <param name="curve">The name of the fade (the fade itself is linear)</param>
        public IEnumerator EnumerateFadeForAction(bool isFadeIn, bool immediateFadeSet, Action actionImmediate, Action actionPostFade = null,
            float duration = DefaultFadeTime, string curve = "", float fadeInTime = DefaultFadeTime)
        {
            if (isFadeIn)
            {
                // Unity runs the yielded enumerator as a nested coroutine and resumes only after
                // it ends.
                yield return FadeTo(1f, fadeInTime);
            }
            else
            {
                SetBlackness(1f);
            }

            if (actionImmediate != null)
            {
                actionImmediate();
            }

            if (!immediateFadeSet)
            {
                // Without the fade back, the screen stays black until another call fades it.
                yield break;
            }

            yield return FadeTo(0f, duration);

            if (actionPostFade != null)
            {
                actionPostFade();
            }
        }

        private IEnumerator FadeTo(float target, float time)
        {
            var start = _blackness;
            // Lerps from whatever blackness is current, so a new fade continues from a part-done
            // one. A time of 0 skips the loop.
            for (var t = 0f; t < time; t += Time.deltaTime)
            {
                SetBlackness(Mathf.Lerp(start, target, t / time));
                yield return null;
            }

            // The loop ends before t reaches time, so the exact target is set here.
            SetBlackness(target);
        }

        private void SetBlackness(float blackness)
        {
            _blackness = blackness;
            // With no image only the stored value changes. Fades still take their full time but
            // show nothing.
            if (FadeImage != null)
            {
                FadeImage.color = new Color(0f, 0f, 0f, blackness);
            }
        }
    }
}
