/*
 * Unlock quest whose butterflies appear once the player detaches any DragableObject found under
 * the quest node's "Detachables" child. LoadNodes collects the components and uses the first one's
 * transform as the start position. CheckCompleted both detects the first detachment, spawning the
 * butterflies and recording the discovery, and on later calls reports the full unlock through the
 * journal.
 */
using Flutter.Data;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using Factory = Flutter.UI.GodRay.Factory;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Flutter.Quest
{
    public class QuestUnlockButterflyOnDetachables : QuestUnlockButterflyBase
    {
        private bool _hasDeformed;
        /// <summary>
        /// Holds only children that carry a DragableObject component. Other children are skipped.
        /// </summary>
        private IList<DragableObject> _detachables = new List<DragableObject>();

        public QuestUnlockButterflyOnDetachables(string id, int day
                                           , DataManager dataManager, ButterflyManager butterflyManager, JournalManager journalManager
                                           , Factory godRayFactory
                                           , string butterflyID, string attractionType
                                           , Transform questNode)
            : base(id, day, dataManager, butterflyManager, journalManager, godRayFactory, butterflyID, attractionType, questNode)
        {
        }

        protected override void LoadNodes()
        {
            var deformableObjects = _questNode.SearchForNamedChild("Detachables");

            for (int i = 0; i < deformableObjects.childCount; i++)
            {
                var detachable = deformableObjects.GetChild(i).GetComponent<DragableObject>();
                if (detachable != null)
                {
                    _detachables.Add(detachable);
                }
            }

            // First() needs at least one child with the component. The god ray and the discovery
            // position use that first object.
            SetStartPosition(_detachables.First().transform);

            base.LoadNodes();
        }

        bool AnyObjectsDetached()
        {
            // Reads only each object's current IsCurrentlyDetached state at the moment of the
            // check.
            return _detachables.Any(i => i.IsCurrentlyDetached);
        }

        public override bool CheckCompleted()
        {
            // On the call that detects the first detachment the method returns false. The unlock
            // check runs only on later calls, because _hasDeformed then skips this branch.
            if (!_hasDeformed && AnyObjectsDetached())
            {
                _hasDeformed = true;
                SpawnButterflies(false);
                ButterflyFirstObserved();
            }
            else
            {
                return IsButterflyFullyUnlocked();
            }

            return false;
        }
    }
}
