/*
 * Sets up a vine that must be pulled loose. OnInit finds the vine joint and makes it unbreakable.
 * Activation gives the joint a finite break force, listens for it breaking and marks it with a god
 * ray. The quest completes once the break event fires, and the ray fades out on completion.
 */
#region usings
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.UI;
using UnityEngine;
#endregion

namespace Flutter.Quest
{
    public class QuestPullVine : QuestNode
    {
        #region fields

        Transform _questNode;
        Transform _branchRoot;
        ConfigurableJoint _vine1;
        DragableObject[] _dragObjects;

        BreakableJointObject _breakJoint;
        GodRay.Factory _godRayFactory;
        GodRay _godRay;

        bool _jointBroken;
        #endregion

        #region public API

        public QuestPullVine(string id, int day, GodRay.Factory godRayFactory, Transform questNode) : base(id, day)
        {
            _questNode = questNode;
            _godRayFactory = godRayFactory;
        }

        public override void OnInit()
        {
            // OnInit must run before OnActive, because activation uses _vine1 and _breakJoint.
            _branchRoot = _questNode.SearchForNamedChild("VineRoot");
            _vine1 = _branchRoot.SearchForNamedChild<ConfigurableJoint>("Liana_top1");
            _dragObjects = _branchRoot.GetComponentsInChildren<DragableObject>();

            // An infinite break force keeps the vine from snapping before the quest is active.
            _vine1.breakForce = Mathf.Infinity;
            _breakJoint = _vine1.GetComponent<BreakableJointObject>();
        }

        public override void OnActive()
        {
            // From activation on, a pull producing more than 80 units of force breaks the joint.
            _vine1.breakForce = 80.0f;
            _breakJoint.OnJointBroken += HandleOnJointBroken;

            _godRay = _godRayFactory.Create(_vine1.transform.position, null);

            base.OnActive();
        }

        private void HandleOnJointBroken()
        {
            _jointBroken = true;
            // Unsubscribes after the first break, and the flag stays set.
            _breakJoint.OnJointBroken -= HandleOnJointBroken;
        }

        public override bool CheckCompleted()
        {
            return _jointBroken;
        }

        public override void OnComplete()
        {
            if (_godRay != null)
            {
                _godRay.FadeAndDestroy();
            }

            base.OnComplete();
        }
        #endregion
    }
}
