/*
 * Click target that sits on the same object as FirePlaceBuilder. A click asks the builder to light
 * the fire and then makes the target untargetable. The builder turns targetability on when every
 * slot is filled.
 */
using Flutter.Interaction;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    [RequireComponent(typeof(FirePlaceBuilder))]
    public class FirePlaceLighter : ClickableObject
    {
        private FirePlaceBuilder _fireBuilder;

        protected override void Start()
        {
            _fireBuilder = GetComponent<FirePlaceBuilder>();
            if (_fireBuilder == null)
            {
                Debug.Log("FireBuilder doesn't exist");
            }
        }

        public override void OnTargetClick()
        {
            _fireBuilder.LightFire();
            IsTargetable = false;
            base.OnTargetClick();
        }

    }
}
