/*
 * Completes when a teleport happens after activation, optionally only one to a given map location.
 */
using Flutter.Enums;
using Flutter.Managers;
using UnityEngine;
using Logger = Flutter.Core.Logger.Logger;

namespace Flutter.Quest
{
    public class QuestWaitForTeleport : QuestNode
    {
        private TeleportManager _teleportManager;
        private bool _hasTeleported;
        /// <summary>
        /// Null means a teleport to any location completes the quest.
        /// </summary>
        private MapLocations? _mapLocation;
        private JournalManager _journalManager;

        public QuestWaitForTeleport(string id, int day
                                    , TeleportManager teleportManager, JournalManager journalManager
                                    , MapLocations? mapLocation = null) : base(id, day)
        {
            _teleportManager = teleportManager;
            _mapLocation = mapLocation;
            _journalManager = journalManager;
        }

        public override void OnActive()
        {
            base.OnActive();
            _hasTeleported = false;
            // Subscribed on activation and removed in OnComplete, so only teleports after
            // activation count.
            _teleportManager.OnTeleport += TeleportMoveOccured;
        }

        public override void OnComplete()
        {
            _teleportManager.OnTeleport -= TeleportMoveOccured;
            base.OnComplete();
        }

        private void TeleportMoveOccured(Vector3 position, MapLocations location)
        {
            // For example, a quest made with a location completes only for a teleport to that
            // location, and teleports elsewhere leave the flag false.
            if (_mapLocation == null)
            {
                _hasTeleported = true;
            }
            else if (location == _mapLocation.Value)
            {
                _hasTeleported = true;
            }
        }

        public override bool CheckCompleted()
        {
            return _hasTeleported;
        }
    }
}
