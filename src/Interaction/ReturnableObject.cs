/*
 * Sends a DragableObject back to its start position, rotation and parent by listening to its
 * events. A return starts when the object is released off any drop target (if ReturnIfNotPlaced)
 * or is found too far from its start, checked on every move and every fifth frame. The coroutine
 * waits, optionally fades the object out, teleports it, fades it back in and restores the
 * DragableObject's attach state. Picking the object up cancels a return and undoes a fade.
 */
using System.Collections;
using UnityEngine;
using Zenject;

namespace Flutter.Interaction
{
    [RequireComponent(typeof(DragableObject))]
    public class ReturnableObject : MonoBehaviour
    {
        public bool ReturnIfNotPlaced;
        public bool FadeOnReturn;
        public float MaxDistanceBeforeReturning = 50f;

        private Rigidbody _rigidbody;
        private Color _startingColor;
        private Vector3 _startingPosition;
        private Quaternion _startingRotation;
        private DragableObject _dragableObject;
        private GlobalSettings _globalSettings;
        private float _maxDistSqr;
        private Transform _startingParent;
        private bool _hasFadedOut;
        private bool _isReturning;
        private int _frameLimiter;

        private void Awake()
        {
        }
        private void Start()
        {
            _startingPosition = transform.position;
            _startingRotation = transform.rotation;

            if (FadeOnReturn)
            {
                // Only read when fading, since the fade colours are built from it.
                _startingColor = GetComponent<Renderer>().sharedMaterial.color;
            }

            _rigidbody = GetComponent<Rigidbody>();
            _dragableObject = GetComponent<DragableObject>();

            if (ReturnIfNotPlaced)
            {
                _dragableObject.OnObjectPlaced += ShouldReturnObject;
            }

            _dragableObject.OnObjectPickedUp += OnPickUp;
            _dragableObject.OnObjectMoved += CheckIfOverMaxDistance;

            // Three times the squared MaxDistanceBeforeReturning; for example, 50 gives 7500, so a
            // return triggers beyond about 86.6 units.
            _maxDistSqr = 3f * MaxDistanceBeforeReturning * MaxDistanceBeforeReturning;
            _startingParent = transform.parent;
        }

        [Inject]
        public void Initialise(GlobalSettings globalSettings)
        {
            _globalSettings = globalSettings;
        }

        private void Update()
        {
            _frameLimiter++;
            
            // Checks every fifth frame, in addition to each OnObjectMoved during a drag.
            if(_frameLimiter % 5 == 0)
            {
                CheckIfOverMaxDistance();
            }
        }

        protected IEnumerator ReturnToStartingPosition(float forceTimer)
        {
            // A positive forceTimer overrides the global wait; the default of -1 uses
            // ObjectFadeWaitTimer.
            if (forceTimer > 0)
            {
                yield return new WaitForSeconds(forceTimer);
            }
            else
            {
                yield return new WaitForSeconds(_globalSettings.ObjectFadeWaitTimer);
            }

            if (FadeOnReturn)
            {
                _hasFadedOut = true;
                // Fades to the same colour with alpha 0; the extra 0.1 s wait lets the tween
                // finish before the teleport.
                iTween.ColorTo(gameObject, new Color(_startingColor.r, _startingColor.g, _startingColor.b, 0f), _globalSettings.ObjectFadeTimer);
                yield return new WaitForSeconds(_globalSettings.ObjectFadeTimer + 0.1f);
            }

            ForceReturnImmediate();

            if (FadeOnReturn)
            {
                _hasFadedOut = false;
                iTween.ColorTo(gameObject, _startingColor, _globalSettings.ObjectFadeTimer);
                yield return new WaitForSeconds(_globalSettings.ObjectFadeTimer + 0.1f);
            }

            // Called again after the fade-in so the attach state is restored last; after this, new
            // returns may start.
            _dragableObject.OnObjectReturned();
            _isReturning = false;
        }

        private void ShouldReturnObject(bool hasBeenPlaced)
        {
            if (!hasBeenPlaced)
            {
                TriggerReturnCoroutine();
            }
        }

        public void ForceReturnImmediate()
        {
            transform.SetParent(_startingParent);
            // Set kinematic here, but OnObjectReturned then sets kinematic to match IsAttached, so
            // a free object ends non-kinematic.
            _rigidbody.isKinematic = true;
            transform.position = _startingPosition;
            transform.rotation = _startingRotation;
            _dragableObject.OnObjectReturned();
        }

        public void TriggerReturnCoroutine(float forceTimer = -1f)
        {
            // Guards against restarting while a return is pending, since the distance check keeps
            // firing while the object stays far away.
            if (!_isReturning)
            {
                _isReturning = true;
                StopAllCoroutines();
                StartCoroutine(ReturnToStartingPosition(forceTimer));
            }
        }

        private void CheckIfOverMaxDistance()
        {
            var deltaMagSqr = (transform.position - _startingPosition).sqrMagnitude;

            if (deltaMagSqr > _maxDistSqr)
            {
                TriggerReturnCoroutine();
            }
        }

        private void OnPickUp()
        {
            // Cancels a pending return; if the object had already faded out, it is faded back in.
            StopAllCoroutines();
            _isReturning = false;

            if (_hasFadedOut)
            {
                if (FadeOnReturn)
                {
                    iTween.ColorTo(gameObject, _startingColor, _globalSettings.ObjectFadeTimer);
                }

                _hasFadedOut = false;
            }
        }
    }
}
