/*
 * Drives three tutorial hints for a book screen: swipe, interact and dismiss. Initialise finds
 * each hint's root, icon image and text by child name and hides them all. The public Show methods
 * put one hint at a fixed resting local position and switch it on, with no animation. The private
 * coroutine chain runs ShowInstruction, then FadeIn, then MoveInstructionToPosition and
 * InitialMove. It places a hint at a shared middle-of-page spot, fades it in, holds it, then
 * tweens it with iTween to its resting spot. For the interact hint, the root Image itself acts as
 * the dark background that fades in.
 */
using System.Collections;
using Flutter.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.UI
{
    public class BookInstructions : MonoBehaviour
    {
        private Transform _swipePageInstruction;
        private Image _swipePageIcon;
        private Text _swipePageText;

        private Image _mainBackground;
        /// <summary>
        /// Start point shared by every hint in ShowInstruction, higher up the page (y 315) than any
        /// resting position (y 0).
        /// </summary>
        private readonly Vector3 _middlePagePosition = new Vector3(-44,315,0.1f);
        private Image _interactIcon;
        private Text _interactText;

        private Transform _dismissInstruction;
        private Image _dismissIcon;
        private Text _dismissText;

        private const float _fadeTime = 0.25f;
        private const float _moveItemTimer = 1.5f;

        protected enum InstructionType
        {
            Swipe,
            Interact,
            Dismiss
        }

        /// <summary>
        /// Called by Zenject after construction. The lookups must run in this order because each
        /// icon is searched under its root and each text under its icon.
        /// </summary>
        [Inject]
        public void Initialise ()
        {
            _swipePageInstruction = transform.SearchForNamedChild("SwipePage");
            _swipePageIcon = _swipePageInstruction.transform.SearchForNamedChild<Image>("UIElement");
            _swipePageText = _swipePageIcon.transform.SearchForNamedChild<Text>("Text");

            _mainBackground = transform.SearchForNamedChild<Image>("Interact");
            _interactIcon = _mainBackground.transform.SearchForNamedChild<Image>("UIElement");
            _interactText = _interactIcon.transform.SearchForNamedChild<Text>("Text");

            _dismissInstruction = transform.SearchForNamedChild("Dismiss");
            _dismissIcon = _dismissInstruction.transform.SearchForNamedChild<Image>("UIElement");
            _dismissText = _dismissIcon.transform.SearchForNamedChild<Text>("Text");

            // Hides everything so no hint appears until a Show method turns it on.
            EnableAll(false);
        }

        public void EnableAll (bool enable)
        {
            _dismissInstruction.gameObject.SetActive(enable);
            _mainBackground.gameObject.SetActive(enable);
            _swipePageInstruction.gameObject.SetActive(enable);
        }

        public void ShowSwipeInstruction (bool immediate)
        {
            // Does nothing while this component or its object is inactive, so hints cannot be
            // placed on a hidden book.
            if (isActiveAndEnabled == false)
            {
                return;
            }

            // Resting spot for the swipe hint; MoveInstructionToPosition tweens to the same x of
            // 147.
            _swipePageInstruction.transform.localPosition = new Vector3(147, 0, 0);

            _swipePageInstruction.gameObject.SetActive(true);
        }

        public void ShowInteractInstruction (bool immediate)
        {
            if (isActiveAndEnabled == false)
            {
                return;
            }

            _mainBackground.gameObject.SetActive(true);
            // Resting spot for the interact hint, which is also the waypoint InitialMove sends
            // every hint through.
            _mainBackground.transform.localPosition = new Vector3(-44, 0, 0);
        }

        public void ShowDismissInstruction (bool immediate)
        {
            if (isActiveAndEnabled == false)
            {
                return;
            }

            _dismissInstruction.gameObject.SetActive(true);
            // Resting spot for the dismiss hint, matching the target MoveInstructionToPosition
            // tweens it to.
            _dismissInstruction.transform.localPosition = new Vector3(-227, 0, 0);
        }

        /// <summary>
        /// Full animated reveal. It waits `delay` seconds, jumps the chosen hint to the middle
        /// position, fades it in and holds it for one second. Each step is yielded, so each one
        /// finishes before the next begins.
        /// </summary>
        private IEnumerator ShowInstruction(InstructionType instruction, float delay = 0)
        {
            yield return new WaitForSeconds(delay);
            switch (instruction)
            {
            case InstructionType.Swipe:
                _swipePageInstruction.transform.localPosition = _middlePagePosition;
                break;
            case InstructionType.Interact:
                _mainBackground.transform.localPosition = _middlePagePosition;
                break;
            case InstructionType.Dismiss:
                _dismissInstruction.transform.localPosition = _middlePagePosition;
                break;
            default:
                break;
            }

            yield return StartCoroutine(FadeIn(instruction));
            yield return new WaitForSeconds(1); // wait a little to show off, then move to respected position
            yield return StartCoroutine(MoveInstructionToPosition(instruction));
        }

        private IEnumerator MoveInstructionToPosition (InstructionType instructionType)
        {
            // 1.5 seconds per tween leg.
            float timer = _moveItemTimer;
            switch (instructionType)
            {
            case InstructionType.Swipe:
                // All three hints first go through InitialMove to (-44, 0). Swipe and dismiss then
                // tween on to their own x, while interact is already at its resting spot. The
                // final MoveTo is not yielded, so this coroutine ends while that last 1.5 s tween
                // is still running.
                yield return StartCoroutine(InitialMove(_swipePageInstruction.gameObject, timer));
                iTween.MoveTo(_swipePageInstruction.gameObject, iTween.Hash("position", new Vector3(147, 0, 0), "islocal", true, "time", timer));
                break;
            case InstructionType.Interact:
                yield return StartCoroutine(InitialMove(_mainBackground.gameObject, timer));
                break;
            case InstructionType.Dismiss:
                yield return StartCoroutine(InitialMove(_dismissInstruction.gameObject, timer));
                iTween.MoveTo(_dismissInstruction.gameObject, iTween.Hash("position", new Vector3(-227, 0, 0), "islocal", true, "time", timer));
                break;
            default:
                break;
            }
        }

        IEnumerator InitialMove (GameObject instructionObject, float timer)
        {
            // The wait is 0.01 s longer than the tween (1.51 s for 1.5 s), so each tween has
            // finished before the next MoveTo starts. The same wait object is yielded twice.
            var waitTimer = new WaitForSeconds(timer + 0.01f);
            // The first leg keeps z at 0.1 and the second brings z to 0, so the hint slides down
            // to y 0 before settling its depth.
            iTween.MoveTo(instructionObject, iTween.Hash("position", new Vector3(-44, 0, 0.1f), "islocal", true, "time", timer));
            yield return waitTimer;

            iTween.MoveTo(instructionObject, iTween.Hash("position", new Vector3(-44, 0, 0), "islocal", true, "time", timer));
            yield return waitTimer;
        }

        IEnumerator FadeIn (InstructionType instruction)
        {
            float t = 0;
            Image background = null;
            Image icon = null;
            Text text = null;

            GetInstructionObjects(instruction, out background, out icon, out text);

            var frameWait = new WaitForEndOfFrame();

            // Only the interact hint has a background; for swipe and dismiss it stays null and is
            // skipped.
            if (background != null)
            {
                background.color = Color.clear;
                // The interact root is activated here because it is the background being faded.
                background.gameObject.SetActive(true);
            }
                
            icon.color = Color.clear;
            text.color = Color.clear;

            while (t < 1)
            {
                icon.color = Color.Lerp(Color.clear, Color.white, t);
                text.color = Color.Lerp(Color.clear, Color.white, t);

                if (background != null)
                {
                    background.color = Color.Lerp(Color.clear, Color.black, t);
                }

                // t rises by four times the frame time, so the fade takes about 0.25 s. At 60 fps
                // that is about 15 frames of roughly 0.067 each.
                t += Time.deltaTime * 4;
                yield return frameWait;
            }
        }

        /// <summary>
        /// Maps a hint type to its parts. Out values stay null for any unlisted type, and
        /// background is set only for Interact.
        /// </summary>
        void GetInstructionObjects (InstructionType instruction, out Image background, out Image icon, out Text text)
        {
            background = null;
            icon = null;
            text = null;

            switch (instruction)
            {
            case InstructionType.Swipe:
                icon = _swipePageIcon;
                text = _swipePageText;
                break;
            case InstructionType.Interact:
                background = _mainBackground;
                icon = _interactIcon;
                text = _interactText;
                break;
            case InstructionType.Dismiss:
                icon = _dismissIcon;
                text = _dismissText;
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Unlike the single Show methods, this has no active check. It places all three hints at
        /// rest and enables them together.
        /// </summary>
        public void ShowAllInstructions ()
        {
            _mainBackground.transform.localPosition = new Vector3(-44, 0, 0);

            _swipePageInstruction.transform.localPosition = new Vector3(147, 0, 0);

            _dismissInstruction.transform.localPosition = new Vector3(-227, 0, 0);

            EnableAll(true);
        }
    }
}
