/*
 * Unlock quest whose butterflies appear once the player drags any DeformableObject found under the
 * quest node's "Deformables" child. LoadNodes collects the components and uses the first one's
 * transform as the start position. CheckCompleted both detects the first drag, spawning the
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
    public class QuestUnlockButterflyOnDeformable : QuestUnlockButterflyBase
    {
        private bool _hasDeformed;
        /// <summary>
        /// Holds only children that carry a DeformableObject component. Other children are skipped.
        /// </summary>
        private IList<DeformableObject> _deformables = new List<DeformableObject>();

        public QuestUnlockButterflyOnDeformable(string id, int day
                                           , DataManager dataManager, ButterflyManager butterflyManager, JournalManager journalManager
                                           , Factory godRayFactory
                                           , string butterflyID, string attractionType
                                           , Transform questNode)
            : base(id, day, dataManager, butterflyManager, journalManager, godRayFactory, butterflyID, attractionType, questNode)
        {
        }

        protected override void LoadNodes()
        {
            var deformableObjects = _questNode.SearchForNamedChild("Deformables");

            for (int i = 0; i < deformableObjects.childCount; i++)
            {
                var deformable = deformableObjects.GetChild(i).GetComponent<DeformableObject>();
                if (deformable != null)
                {
                    _deformables.Add(deformable);
                }
            }

            // First() needs at least one child with the component. The god ray and the discovery
            // position use that first object.
            SetStartPosition(_deformables.First().transform);

            base.LoadNodes();
        }

        bool AnyDeformablesMoved()
        {
            // Reads only each object's current IsDragging state at the moment of the check.
            return _deformables.Any(i => i.IsDragging);
        }

        public override bool CheckCompleted()
        {
            // On the call that detects the first drag the method returns false. The unlock check
            // runs only on later calls, because _hasDeformed then skips this branch.
            if (!_hasDeformed && AnyDeformablesMoved())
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
