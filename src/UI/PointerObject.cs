/*
 * Draws the world-space pointer cursor as a main icon sprite and a highlight sprite. Both are
 * placed along the pointer direction and turned toward the camera. Each SetPointer call either
 * hides them (Hidden or Teleport type, or after ShowPointer(false)) or positions and scales them
 * by distance. When the pointer type changes, it swaps the icon and animates scale and colour.
 * _isVisible, _hidePointer and _currentPointer carry state between calls. Initialise must run
 * before Start, which configures the renderers it finds.
 */
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Managers;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Flutter.UI
{
    public class PointerObject : MonoBehaviour
    {
        private SpriteRenderer _sprite;
        private SpriteRenderer _highlightSprite;
        /// <summary>
        /// Public and assigned outside this class; returned for NoTool and for any type GetSprite
        /// does not list.
        /// </summary>
        public Sprite NoToolSprite;
        /// <summary>
        /// Indexed by the integer value of UIPointerType, so the order of the array must match the
        /// enum.
        /// </summary>
        private Sprite[] _pointerSprites;
        /// <summary>
        /// Set only by ShowPointer; while true, SetPointer keeps both sprites hidden whatever type
        /// it receives.
        /// </summary>
        private bool _hidePointer;

        private UIPointerType _currentPointer;
        /// <summary>
        /// Mirrors whether SetPointer last enabled the sprites, so enabling and disabling happen
        /// only on a change.
        /// </summary>
        private bool _isVisible = true;

        [Inject]
        public void Initialise(ResourceManager resourceManager)
        {
            _sprite = transform.SearchForNamedChild<SpriteRenderer>("PointerSprite");
            _highlightSprite = transform.SearchForNamedChild<SpriteRenderer>("HighlightSprite");
            _pointerSprites = resourceManager.GetContextSprites();
        }

        private void Start()
        {
            // 3000 is Unity's Transparent render queue.
            _sprite.material.renderQueue = 3000;
            _highlightSprite.material.renderQueue = 3000;
            _highlightSprite.enabled = false;
            // Starting at NoTool means the first tool type received takes the animated swap
            // branch.
            _currentPointer = UIPointerType.NoTool;
        }

        public void SetPointer(Vector3 cameraPosition, Vector3 pointerCenterPoint, Quaternion pointerAngle, float pointerDistance, UIPointerType pointerType)
        {
            if (pointerType == UIPointerType.Hidden || _hidePointer || pointerType == UIPointerType.Teleport)
            {
                if (_isVisible)
                {
                    _isVisible = false;
                    _sprite.enabled = false;
                    _highlightSprite.enabled = false;
                }
            }
            else
            {
                if (!_isVisible)
                {
                    _isVisible = true;
                    _sprite.enabled = true;
                    _highlightSprite.transform.localScale = Vector3.zero;
                    _highlightSprite.enabled = _currentPointer != UIPointerType.NoTool;
                }

                // Example: with an identity rotation and distance 6, the cursor sits 6 units
                // straight ahead of the centre point.
                var targetPosition = pointerCenterPoint + pointerAngle * Vector3.forward * pointerDistance;
                _sprite.transform.position = targetPosition;
                // LookAt points the sprite's forward axis at the camera, which shows its back
                // face; flipX below mirrors the image back.
                _sprite.transform.LookAt(cameraPosition);

                _highlightSprite.transform.position = targetPosition;
                _highlightSprite.transform.LookAt(cameraPosition);
                _highlightSprite.flipX = true;
                _sprite.flipX = true;
                // Scale grows with distance so the icon keeps a similar apparent size. Distance 6
                // gives 0.5, while distance 0.3 would give 0.025 and is raised to the 0.05 floor.
                float localScale = Mathf.Max(pointerDistance / 12f, .05f);

                _sprite.transform.localScale = new Vector3(localScale, localScale, localScale);
                _highlightSprite.transform.localScale = new Vector3(localScale, localScale, localScale);

                // Swapping the icon and animating happen only when the type changes; otherwise
                // only position and scale update.
                if (pointerType != _currentPointer)
                {
                    _currentPointer = pointerType;

                    if (pointerType != UIPointerType.NoTool)
                    {
                        _highlightSprite.enabled = true;
                        _highlightSprite.transform.localScale = Vector3.zero;
                        _sprite.sprite = GetSprite(pointerType);
                        _sprite.transform.localScale = Vector3.zero;
                        // Stops any earlier ColorFade so two fades do not write the colours at
                        // once.
                        StopAllCoroutines();
                        iTween.ScaleTo(_highlightSprite.gameObject, new Vector3(localScale, localScale, localScale), .25f);
                        iTween.ScaleTo(_sprite.gameObject, new Vector3(localScale, localScale, localScale), .25f);
                        StartCoroutine(ColorFade(Color.clear, Color.white, .1f));
                    }
                    else
                    {
                        StopAllCoroutines();
                        _highlightSprite.transform.localScale = Vector3.zero;
                        _highlightSprite.enabled = false;
                        _sprite.sprite = GetSprite(UIPointerType.NoTool);
                        _sprite.transform.localScale = new Vector3(localScale, localScale, localScale);
                        _sprite.color = Color.white;
                    }
                }
            }
        }

        /// <summary>
        /// t rises by 0.05 / time every 0.05 s. With time 0.1 it takes the values 0, 0.5 and 1. The
        /// main sprite is then forced to endColor.
        /// </summary>
        private IEnumerator ColorFade(Color startColor, Color endColor, float time)
        {
            float t = 0;
            while (t < 1.01f)
            {
                _sprite.color = Color.Lerp(startColor, endColor, t);
                _highlightSprite.color = Color.Lerp(startColor, endColor, t);
                t += .05f / time;
                yield return new WaitForSeconds(.05f);
            }

            _sprite.color = endColor;
        }

        private IEnumerator ChangeToNoTool(float localScale)
        {
            iTween.ScaleTo(_sprite.gameObject, new Vector3(localScale, localScale, localScale) * .2f, .3f);
            yield return new WaitForSeconds(.3f);
            _sprite.sprite = GetSprite(UIPointerType.NoTool);

            _sprite.transform.localScale = new Vector3(localScale, localScale, localScale);
        }

        /// <summary>
        /// All listed tool types index the sprite array by their enum value, Hidden gives no
        /// sprite, and NoTool or any other type falls back to NoToolSprite.
        /// </summary>
        private Sprite GetSprite(UIPointerType pointerType)
        {
            switch (pointerType)
            {
                case UIPointerType.NoTool:
                    return NoToolSprite;
                case UIPointerType.Write:
                case UIPointerType.Pet:
                case UIPointerType.Trash:
                case UIPointerType.EquipStick:
                case UIPointerType.Interact:
                case UIPointerType.Sit:
                case UIPointerType.Drag:
                case UIPointerType.Detach:
                case UIPointerType.Camera:
                case UIPointerType.Sleep:
                case UIPointerType.Grab:
                case UIPointerType.EquipCamera:
                case UIPointerType.Shake:
                case UIPointerType.Teleport:
                case UIPointerType.Butterfly:
                    return _pointerSprites[(int)pointerType];
                case UIPointerType.Walk:
                    return _pointerSprites[(int)UIPointerType.Walk];
                case UIPointerType.Hidden:
                    return null;
                default:
                    return NoToolSprite;
            }
        }

        /// <summary>
        /// Has no effect while the highlight is hidden. Setting it to clear also re-enables the
        /// main sprite.
        /// </summary>
        public void SetHighlightSpriteColor(Color colorToSet)
        {
            if (_highlightSprite.enabled)
            {
                _highlightSprite.color = colorToSet;

                if (colorToSet == Color.clear)
                {
                    _sprite.enabled = true;
                }
            }
        }

        /// <summary>
        /// Besides toggling the renderers directly, sets _hidePointer so later SetPointer calls
        /// respect the choice. The highlight stays off for NoTool.
        /// </summary>
        public void ShowPointer(bool enabled)
        {
            _hidePointer = !enabled;
            _highlightSprite.enabled = enabled && _currentPointer != UIPointerType.NoTool;
            _sprite.enabled = enabled;
        }
    }
}
