/*
 * Floating text bubble that shows a hint string, can bob up and down, and by default turns each
 * frame to face the camera around the vertical axis only. Zenject injects the camera, and the
 * component then finds its canvas, text and bubble image by child name. The factory overloads
 * place it either in world space or at a local offset under a parent; the book variant fixes its
 * rotation and scale and turns off camera alignment. EnableText is the single entry point for
 * showing, hiding, moving and changing the text, and it restarts the hover loop.
 */
using System.Collections;
using Flutter.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.UI
{
    public class HintText : MonoBehaviour
    {
        private Camera _mainCamera;
        private const float _moveTime = 1f;
        private Hashtable _positiveMovementHash;
        private Hashtable _negativeMovementHash;

        private GameObject _mainGameObject;
        private Text _text;
        private Image _hintBubble;

        bool _alignToCamera = true;

        [Inject]
        private void Initialise(Camera camera)
        {
            _mainCamera = camera;
            // The two movement tables mirror each other, 0.1 units up and 0.1 down over one
            // second, so alternating them returns the object to where it started.
            _positiveMovementHash = iTween.Hash("time", _moveTime, "amount", new Vector3(0f, .1f, 0f),
                "easetype", iTween.EaseType.easeInOutSine);
            _negativeMovementHash = iTween.Hash("time", _moveTime, "amount", new Vector3(0f, -.1f, 0f),
                "easetype", iTween.EaseType.easeInOutSine);

            _mainGameObject = transform.SearchForNamedChild<Canvas>("TextCanvas").gameObject;
            _text = _mainGameObject.transform.SearchForNamedChild<Text>("Text");
            _hintBubble = _mainGameObject.transform.SearchForNamedChild<Image>("Image");
        }

        private void Update() {
            if(_alignToCamera) {
                Vector3 facingDirection = _mainCamera.transform.position - transform.position;
                // Zeroing x and z leaves only the height difference, so the look target is the
                // camera's x and z at this object's own height: the text turns toward the camera
                // but never tilts.
                facingDirection.x = facingDirection.z = 0;
                transform.LookAt(_mainCamera.transform.position - facingDirection);
            }
        }

        private IEnumerator HoverText()
        {
            // Waiting 0.1 s longer than each tween lets one move finish before the opposite one
            // starts.
            WaitForSeconds waiter = new WaitForSeconds(_moveTime + .1f);
            
            while (true)
            {
                iTween.MoveAdd(gameObject, _positiveMovementHash);
                yield return waiter;
                
                iTween.MoveAdd(gameObject, _negativeMovementHash);
                yield return waiter;
            }
        }

        public void EnableText(bool enable, string text = null, Vector3? location = null, bool hover = true)
        {
            // Stops any running hover loop first, so repeated calls never stack two loops.
            StopAllCoroutines();
            
            // Returns before touching anything if the canvas reference is not set, as before
            // injection.
            if (_mainGameObject == null)
            {
                return;
            }

            _mainGameObject.SetActive(enable);

            if (enable)
            {
                if (location.HasValue)
                {
                    transform.position = location.Value;
                }

                // A null or empty string keeps whatever text is already shown.
                if (!string.IsNullOrEmpty(text)) {
                    _text.text = text;
                }

                if (hover)
                {
                    StartCoroutine(HoverText());
                }
            }
        }

        private void SetBookHint() {
            // Turning off camera alignment stops Update from overwriting the fixed rotation set by
            // CreateBookHint.
            _alignToCamera = false;
            transform.localScale = new Vector3(350, 350, 350);
        }
        
        public void Destroy()
        {
            if (this != null)
            {
                Destroy(gameObject);
            }
        }

        public class Factory : Factory<HintText>
        {
            public HintText Create(string text, bool hover, Transform parentObject, Vector3 offsetPosition, Vector3? customTextBoxScale = null)
            {
                HintText hint = base.Create();
                // SetParent keeps the world position, so the local offset is applied after
                // parenting to make it relative to the parent.
                hint.transform.SetParent(parentObject);
                hint.transform.localPosition = offsetPosition;
                hint._hintBubble.transform.localScale = customTextBoxScale != null ? customTextBoxScale.Value : Vector3.one;
                hint.EnableText(true, text, null, hover);
                return hint;
            }

            public HintText Create(string text, bool hover, Vector3 position)
            {
                HintText hint = base.Create();
                hint.transform.position = position;
                hint.EnableText(true, text, position, hover);
                return hint;
            }

            public HintText Create(string text, Transform parentObject, Vector3 offsetPosition)
            {
                HintText hint = base.Create();
                hint.transform.SetParent(parentObject);
                hint.transform.localRotation = Quaternion.identity;
                hint.transform.localPosition = offsetPosition;
                hint.EnableText(true, text, null, false);
                return hint;
            }

            public HintText CreateBookHint(string text, Transform parentObject, Vector3 offsetPosition)
            {
                HintText hint = base.Create();
                hint.transform.SetParent(parentObject);
                hint.transform.localPosition = offsetPosition;
                hint.transform.localRotation = Quaternion.Euler(0, 180, 0);
                hint.SetBookHint();
                hint.EnableText(true, text, null, false);
                return hint;
            }
        }
    }
}
