/*
 * Drives a single hint panel that looks up hint text by ID, shows it either in front of the player
 * or on the journal model, and fades it out. Public DisplayHint resolves the data and picks a
 * layout, then starts a coroutine that waits out any running fade before enabling the elements it
 * needs. FadeOut and the timed fade after display share the FadeElements coroutine. Two flags,
 * _displayingHint and _isFading, coordinate these coroutines: a new hint waits while a fade runs,
 * and it triggers a fade when another hint is fully shown. EnableAllElements shows or hides the
 * parts and always reparents the panel to the player.
 */
using System.Collections;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.Objects;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Flutter.UI
{
    public class HintUI : MonoBehaviour
    {
        /// <summary>
        /// Set true once a display coroutine has laid out its hint, and false after a fade
        /// completes or an instant FadeOut.
        /// </summary>
        private bool _displayingHint;

        private Image _backgroundImage;
        private Image _controllerImage;
        private Text _hintText;
        private Image _hintIcon;
        private Image _triangleTab;
        private Text _discoveryHeaderText;
        private Text _discoveryText;

        public float SecondsBeforeFading;

        /// <summary>
        /// True only while FadeElements runs; display coroutines poll it every 0.1 s before showing
        /// anything.
        /// </summary>
        bool _isFading = false;

        private readonly Vector3 _bookScale = new Vector3(0.001f, 0.001f, 0.001f);
        private readonly Vector3 _worldScale = new Vector3(0.004f, 0.004f, 0.004f);

        /// <summary>
        /// Hint text layouts: _textOnlyRect when useFullHintForText is set, otherwise
        /// _controllerHintRect, which is narrower and shifted 28 units along x.
        /// </summary>
        private readonly Rect _textOnlyRect = new Rect(0, 0, 2500, 2000);
        private readonly Rect _controllerHintRect = new Rect(28, 0, 1817.87f, 2000);

        /// <summary>
        /// White with zero alpha, so lerping from white fades only the alpha. Lerping to
        /// Color.clear, which is black, would pass through grey, for example (0.5, 0.5, 0.5, 0.5)
        /// at t = 0.5.
        /// </summary>
        readonly Color _customClearColor = new Color(1,1,1,0);
        /// <summary>
        /// Black at about 73% opacity, shared by the background and the triangle tab.
        /// </summary>
        readonly Color _backgroundColor = new Color(0,0,0,0.733333f);

        private ResourceManager _resourceManager;
        private PlayerRoot _player;
        private JournalModel _journalModel;
        private DataManager _dataManager;

        [Inject]
        public void Initialise(ResourceManager resourceManager, DataManager dataManager, PlayerRoot player, JournalModel journalModel)
        {
            _resourceManager = resourceManager;
            _player = player;
            _journalModel = journalModel;
            _dataManager = dataManager;

            _backgroundImage = transform.SearchForNamedChild<Image>("Background");
            _controllerImage = transform.SearchForNamedChild<Image>("ControllerImage");
            _hintText = transform.SearchForNamedChild<Text>("HintText");
            _discoveryHeaderText = transform.SearchForNamedChild<Text>("DiscoveryHeader");
            _discoveryText = transform.SearchForNamedChild<Text>("DiscoveryText");
            _hintIcon = transform.SearchForNamedChild<Image>("HintIcon");
            _triangleTab = transform.SearchForNamedChild<Image>("TriangleTab");

            // Starts fully hidden, triangle tab included.
            EnableAllElements(false, false);
        }

        public void FadeOut(bool instant = false)
        {
            if (instant)
            {
                // Stopping all coroutines also cancels any pending display or timed fade, so
                // nothing reappears afterwards.
                StopAllCoroutines();
                EnableAllElements(false);
                _isFading = false;
                _displayingHint = false;

                return;
            }

            // If the hintUI is not active, we need to set the parent back to the player before fading out. 
            if(!isActiveAndEnabled) {
                transform.SetParent(_player.transform);
            }

            // A non-instant fade starts only when a hint is fully shown and no fade is running;
            // otherwise the call does nothing beyond the reparenting above.
            if (_displayingHint && !_isFading)
            {
                StopAllCoroutines();
                StartCoroutine(FadeElements());
            }
        }
        
        private IEnumerator FadeElements()
        {
            WaitForEndOfFrame frameWait = new WaitForEndOfFrame();

            var t = 0f;
            
            _isFading = true;

            while (t < 1)
            {
                _backgroundImage.color = Color.Lerp(_backgroundColor, Color.clear, t);
                _controllerImage.color = Color.Lerp(Color.white, _customClearColor, t);
                _hintText.color = Color.Lerp(Color.white, _customClearColor, t);
                _discoveryHeaderText.color = Color.Lerp(Color.white, _customClearColor, t);
                _discoveryText.color = Color.Lerp(Color.white, _customClearColor, t);
                _hintIcon.color = Color.Lerp(Color.white, _customClearColor, t);

                // The tab is faded only when it is active, since it is shown only for triangle-tab
                // hints.
                if (_triangleTab.isActiveAndEnabled)
                {
                     _triangleTab.color = Color.Lerp(_backgroundColor, Color.clear, t);
                }
                // t rises by four per second of frame time, so the fade lasts about 0.25 s, for
                // example about 15 frames at 60 fps.
                t += Time.deltaTime * 4;

                yield return frameWait;
            }

            // Pins the final clear colours, since the last loop step stops short of t = 1.
            _backgroundImage.color = _customClearColor;
            _controllerImage.color = _customClearColor;
            _hintText.color = _customClearColor;
            _discoveryHeaderText.color = _customClearColor;
            _discoveryText.color = _customClearColor;
            _triangleTab.color = Color.clear;

            _isFading = false;
            _displayingHint = false;
            
            // Hiding last leaves the elements invisible and inactive, ready for the next display
            // to reactivate the ones it needs.
            EnableAllElements(false);
        }

        public void EnableAllElements(bool enable, bool enableTriangle = false)
        {
            _backgroundImage.gameObject.SetActive(enable);
            _controllerImage.gameObject.SetActive(enable);
            _hintIcon.gameObject.SetActive(enable);
            _hintText.gameObject.SetActive(enable);
            _discoveryHeaderText.gameObject.SetActive(enable);
            _discoveryText.gameObject.SetActive(enable);

            // Every call reparents the panel to the player, so a book hint leaves the journal when
            // hidden. The display coroutines call this before SetPositionAndRotation, which sets
            // the parent again as needed.
            transform.SetParent(_player.transform);
            // The triangle tab follows its own flag, so EnableAllElements(true) still leaves it
            // off by default.
            _triangleTab.gameObject.SetActive(enableTriangle);
        }

        public void DisplayHint(string hintID, bool startFadeTimer = true, Vector3? customOffset = null, float customDelay = 0, bool useFullHintForText = false, bool showTriangleTab = false)
        {
            // If the hintUI is not active, we need to set the parent back to the player before displaying. 
            if(!isActiveAndEnabled) {
                transform.SetParent(_player.transform);
            }

            // If another hint is fully shown, its fade starts here. FadeOut's StopAllCoroutines
            // runs before the new display coroutine is started below, so that coroutine survives
            // and waits for the fade to end.
            if (_displayingHint && !_isFading)
            {
                FadeOut();
            }
            
            if(string.IsNullOrEmpty(hintID))
            {
                Debug.LogError("No hintID supplied");
            }
            if (_dataManager == null)
            {
                Debug.LogError("Datamanager not initialised in HintUI");
            }

            // Only a missing data entry stops the call; the two checks above only log.
            HintTextData hintTextData = _dataManager.GetHintTextByID(hintID);
            if (hintTextData == null)
            {
                Debug.LogErrorFormat("No data found with ID - {0}", hintID);
                return;
            }

            DisplayHint(hintTextData, startFadeTimer, customOffset, customDelay, useFullHintForText, showTriangleTab);
        }
        
        private void DisplayHint(HintTextData hintTextData, bool startFadeTimer, Vector3? customOffset, float customDelay, bool useFullHintForText, bool showTriangleTab)
        {
             // Text layout is set at once, before any delay, while the coroutine enables the
             // elements themselves later.
             _hintText.rectTransform.localPosition = useFullHintForText ? _textOnlyRect.position : _controllerHintRect.position;
            _hintText.rectTransform.sizeDelta = useFullHintForText ? _textOnlyRect.size : _controllerHintRect.size;
            _hintText.alignment = useFullHintForText ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
            
            switch (hintTextData.TutorialController)
            {
                case TutorialControllerType.NoController:
                    // A NoController hint with a header uses the discovery layout, which ignores
                    // customOffset, startFadeTimer and the triangle tab; without a header it
                    // becomes a world-space text hint.
                    if (!string.IsNullOrEmpty(hintTextData.HeaderText))
                    {
                        StartCoroutine(DisplayUnlockTool(hintTextData, startFadeTimer, customDelay));
                    }
                    else
                    {
                        StartCoroutine(DisplayHint(false, hintTextData.TutorialController, hintTextData.MainText, startFadeTimer, customOffset, customDelay, showTriangleTab));
                    }
                    
                    break;
                case TutorialControllerType.AppButton:
                case TutorialControllerType.HomeButton:
                case TutorialControllerType.Swipe:
                case TutorialControllerType.TouchPadButton:
                case TutorialControllerType.TouchSides:
                case TutorialControllerType.ShakeIcon:
                    // Controller hints go on the journal when IsJournalHint is set, otherwise in
                    // front of the player.
                    StartCoroutine(DisplayHint(hintTextData.IsJournalHint, hintTextData.TutorialController, hintTextData.MainText, startFadeTimer, customOffset, customDelay, showTriangleTab));
                    break;
                default:
                {
                    Debug.LogErrorFormat("No controller tutorial hint with type: {0}", hintTextData.TutorialController);
                    break;
                }
            }
        }

        private IEnumerator DisplayUnlockTool(HintTextData hintTextData, bool startFadeTimer, float customDelay)
        {
            yield return new WaitForSeconds(customDelay); 
            // If another hint is fully shown when the delay ends, this fades it and restarts
            // itself with no delay, so the new copy waits in the _isFading loop below.
            if (_displayingHint && !_isFading)
            {
                FadeOut();
                StartCoroutine(DisplayUnlockTool(hintTextData, startFadeTimer, 0f));
                yield break;
            }

            var waitTime = new WaitForSeconds(.1f);
            
            while (_isFading)
            {
                yield return waitTime;
            }
            
            _displayingHint = true;

            EnableAllElements(false);
            _hintIcon.gameObject.SetActive(true);
            _hintIcon.color = Color.white;

            _backgroundImage.gameObject.SetActive(true);
            _backgroundImage.color = _backgroundColor;

            // Discovery hints are always placed in front of the player at world scale.
            SetPositionAndRotation(false, null);

            _discoveryHeaderText.gameObject.SetActive(true);
            _discoveryHeaderText.color = Color.white;
            _discoveryHeaderText.text = hintTextData.HeaderText;
            _discoveryText.gameObject.SetActive(true);
            _discoveryText.color = Color.white;
            _discoveryText.text = hintTextData.MainText;
            
            // Unlock tool should always fade out.
            yield return StartCoroutine(FadeAfterDelay());
        }

        private IEnumerator FadeAfterDelay()
        {

            yield return new WaitForSeconds(SecondsBeforeFading);

            // The fade runs nested inside this coroutine, so one StopAllCoroutines cancels both
            // the wait and the fade.
            yield return StartCoroutine(FadeElements());
        }

        private IEnumerator DisplayHint(bool isBookHint, TutorialControllerType tutorialControllerType, string hintText, bool startFadeTimer, Vector3? customOffset, float customDelay, bool enableTriangleTab)
        {
            yield return new WaitForSeconds(customDelay);

            var waitTime = new WaitForSeconds(.1f);

            while (_isFading)
            {
                yield return waitTime;
            }
            
            _displayingHint = true;

            EnableAllElements(false);

            transform.localScale = isBookHint ? _bookScale : _worldScale;

            SetPositionAndRotation(isBookHint, customOffset);

            SetControllerImage(tutorialControllerType);

            // With a triangle tab, the tab takes the background colour and the rectangular
            // background stays hidden; without one, the background shows and the tab stays off.
            _triangleTab.gameObject.SetActive(enableTriangleTab);
            _triangleTab.color = _backgroundColor;
            
            _hintIcon.gameObject.SetActive(true);
            _hintIcon.color = Color.white;

            _backgroundImage.gameObject.SetActive(!enableTriangleTab);
            _backgroundImage.color = _backgroundColor;

            _hintText.gameObject.SetActive(true);
            _hintText.color = Color.white;
            _hintText.text = hintText;

            // Without the fade timer, the hint stays until FadeOut is called or another hint
            // replaces it.
            if (startFadeTimer)
            {
                yield return StartCoroutine(FadeAfterDelay());
            }
        }

        private void SetControllerImage(TutorialControllerType tutorialControllerType)
        {
            switch (tutorialControllerType)
            {
                // Any unlisted type falls through with NoController and hides the controller
                // image.
                default:
                case TutorialControllerType.NoController:
                    _controllerImage.gameObject.SetActive(false);
                    break;
                
                case TutorialControllerType.AppButton:
                case TutorialControllerType.HomeButton:
                case TutorialControllerType.Swipe:
                case TutorialControllerType.TouchPadButton:
                case TutorialControllerType.TouchSides:

                    _controllerImage.gameObject.SetActive(true);
                    // The sprite name is built from the enum name, for example
                    // TutorialController_Swipe.
                    _controllerImage.sprite = _resourceManager.GetUISprite(string.Format("TutorialController_{0}", tutorialControllerType.ToString()));
                    _controllerImage.color = Color.white;

                    break;
                 
                case TutorialControllerType.ShakeIcon:
                    _controllerImage.gameObject.SetActive(true);
                    // ShakeIcon uses the context sprite for shaking instead of a tutorial
                    // controller sprite.
                    _controllerImage.sprite = _resourceManager.GetContextSprite(UIPointerType.Shake);
                    _controllerImage.color = Color.white;
                    break;
            }
        }

        private void SetPositionAndRotation(bool isBookHint, Vector3? customOffset)
        {
            if (isBookHint)
            {
                transform.SetParent(_journalModel.transform);

                // Book hints sit 0.041 units along the journal's local z, turned 180 degrees about
                // y, with customOffset added to that position.
                transform.localPosition = new Vector3(0f, 0f, 0.041f);
                transform.localScale = _bookScale;
                transform.localRotation = Quaternion.Euler(new Vector3(0f, -180f, 0f));

                if (customOffset != null)
                {
                    transform.localPosition += customOffset.Value;
                }
            }
            else
            {
                transform.SetParent(_player.transform);

                // World hints sit 1.1 units along the player's local camera-facing direction and
                // take the same rotation; customOffset is not used here.
                transform.localPosition = _player.LocalCameraForwardAngle * Vector3.forward * 1.1f;
                transform.localRotation = _player.LocalCameraForwardAngle;
                transform.localScale = _worldScale;
            }
        }
    }
}
