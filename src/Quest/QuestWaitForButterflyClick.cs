/*
 * Completes once the butterfly supplied at activation is flying in to be inspected or is being
 * inspected.
 */
using Flutter.Data;
using System;

namespace Flutter.Quest
{
    public class QuestWaitForButterflyClick : QuestNode
    {
        private ButterflyInstance _butterfly;
        private Func<ButterflyInstance> _butterflyFunc;

        public QuestWaitForButterflyClick(string id, int day, Func<ButterflyInstance> butterflyFunc) : base(id, day)
        {
            _butterflyFunc = butterflyFunc;
        }

        public override void OnActive()
        {
            // The function is called on activation, not construction, so it can return a butterfly
            // made by an earlier step. A null result keeps the quest incomplete.
            _butterfly = _butterflyFunc();
            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            return _butterfly != null 
                   && (_butterfly.Controller.IsFlyingToInspect || _butterfly.Controller.IsBeingInspected);
        }
    }
}
