/*
 * Pointer target with a red pointer colour. It calls SetColor with that colour when targeted and
 * ClearColor, which passes white, when the pointer leaves.
 */
using Flutter.Enums;
using UnityEngine;

namespace Flutter.Interaction
{
    public class TargetableObject : TargetableObjectBase
    {
        protected override void Start()
        {
            base.Start();

            PointerColor = Color.red;
        }

        public override void OnTargetEnter()
        {
            SetColor(PointerColor);
        }

        public override void OnTargetExit()
        {
            ClearColor();
        }

        public void SetColor(Color color)
        {
        }

        public void ClearColor()
        {
            SetColor(Color.white);
        }
    }
}
