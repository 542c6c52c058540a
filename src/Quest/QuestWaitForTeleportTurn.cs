/*
 * Completes when the teleport manager reports a rotation after activation.
 */
using Flutter.Managers;
using UnityEngine;

namespace Flutter.Quest
{
    public class QuestWaitForTeleportTurn : QuestNode
    {
        private TeleportManager _teleportManager;
        private bool hasTeleportTurned;
        private PathingManager _pathing;

        public QuestWaitForTeleportTurn(string id, int day, TeleportManager teleportManager, PathingManager pathing) : base(id, day)
        {
            _teleportManager = teleportManager;
            // Subscribed from construction, so rotations before activation also set the flag, but
            // OnActive clears it.
            _teleportManager.OnRotate += TeleportRotationTriggered;

            _pathing = pathing;
        }

        void TeleportRotationTriggered()
        {
            hasTeleportTurned = true;
        }

        public override void OnActive()
        {
            hasTeleportTurned = false;
            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            return hasTeleportTurned;
        }

        public override void OnComplete()
        {
            base.OnComplete();
        }
    }
}
