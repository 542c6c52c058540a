/*
 * Controls a light-beam effect by fading the tint alpha of its cylinder material over time. The
 * factory creates a ray at a position, optionally parents it and marks it attached, then fades it
 * in over one second. FadeAndDestroy fades it out over half a second and removes it.
 */
using System.Collections;
using Flutter.Extensions;
using UnityEngine;
using Zenject;

namespace Flutter.UI
{
    public class GodRay : MonoBehaviour
    {
        /// <summary>
        /// When set, Update restores the world rotation captured in Awake every frame, so a
        /// parented ray keeps its orientation while its parent turns.
        /// </summary>
        public bool IsAttached;

        private Quaternion _startingRotation;
        private Transform _cylinderObject;
        private Material _particleMaterial;

        private int _tintColorID;

        private Transform CylinderObject {
            get{
                if (_cylinderObject == null)
                {
                    _cylinderObject = transform.GetChild(0);
                }

                return _cylinderObject;
            }
        }

        private void Awake()
        {
            _startingRotation = transform.rotation;
            _particleMaterial = transform.SearchForNamedChild<Renderer>("GodRayCylinder").material;
            _tintColorID = Shader.PropertyToID("_TintColor");

            // Each ray gets a random vertical texture offset between 0 and 1.
            _particleMaterial.SetTextureOffset("_MainTex", new Vector2(0f, Random.value));
        }

        private void Update()
        {
            if (IsAttached)
            {
                transform.rotation = _startingRotation;
            }
        }

        public void SetRadius(bool fadeIn, float time)
        {
            StartCoroutine(FadeBeam(fadeIn, time));
        }

        private IEnumerator FadeBeam(bool fadeIn, float time)
        {
            Color startingColor = _particleMaterial.GetColor(_tintColorID);
            // Only alpha differs between the two targets: 0.64 when fading in, 0 when fading out.
            Color targetColor = fadeIn ? new Color(0.5f, 0.5f, 0.5f, 0.64f) : new Color(0.5f, 0.5f, 0.5f, 0.0f);
            
            // t advances by 0.05/time every 0.05 s, so time 1 gives about 22 steps. Color.Lerp
            // clamps t, so any overshoot past 1 just holds the target colour.
            for (float t = 0; t < 1.1; t += 0.05f / time)
            {
                _particleMaterial.SetColor(_tintColorID, Color.Lerp(startingColor, targetColor, t));
                yield return new WaitForSeconds(.05f);
            }
        }

        public void FadeAndDestroy()
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so
            // calls on an already destroyed ray return early.
            if (this == null)
                return;

            SetRadius(false, 0.5f);
            Destroy(gameObject, 0.51f);
        }
        
        public class Factory : Factory<GodRay>
        {
            public GodRay Create(Vector3 position, Transform parent = null)
            {
                GodRay godRay = base.Create();
                godRay.transform.position = position;

                if (parent != null) 
                {
                    godRay.transform.SetParent(parent);
                    godRay.IsAttached = true;
                }

                godRay.SetRadius(true, 1f);
                
                return godRay;
            }
        }
    }
}
