/*
 * Completes once the player has teleported to each of the three named paths, in any order, and
 * then marks the "WalkTrails" journal objective done.
 */
using UnityEngine;
using Flutter.Enums;
using Flutter.Managers;

namespace Flutter.Quest
{
    public class QuestTeleportAllPaths : QuestNode
    {
        #region fields
        /// <summary>
        /// These are never reset on activation, so visits recorded earlier still count.
        /// </summary>
        bool _bigTreePathWalked = false;
        bool _waterfallPathWalked = false;
        bool _cavePathWalked = false;

        TeleportManager _teleportManager;
        JournalManager _journalManager;
        #endregion

        #region public API
        public QuestTeleportAllPaths(string id, int day, TeleportManager teleportManager, JournalManager journalManager) : base(id, day)
        {
            _teleportManager = teleportManager;
            _journalManager = journalManager;
        }

        public override void OnActive()
        {
            base.OnActive();

            _teleportManager.OnTeleport += TeleportMoveOccured;
        }

        public override void OnComplete()
        {
            base.OnComplete();

            _teleportManager.OnTeleport -= TeleportMoveOccured;
            // The objective is completed after the teleport handler is removed.
            _journalManager.CompleteToDoObjective("WalkTrails");
        }

        public override bool CheckCompleted()
        {
            return _bigTreePathWalked && _waterfallPathWalked && _cavePathWalked;
        }
        #endregion
        
        private void TeleportMoveOccured(Vector3 position, MapLocations location)
        {
            // Other locations are ignored, and repeat visits just set the same flag again.
            switch (location)
            {
                case MapLocations.BigTreePath: _bigTreePathWalked = true; break;
                case MapLocations.WaterfallPath: _waterfallPathWalked = true; break;
                case MapLocations.CavePath: _cavePathWalked = true; break;
                default: break;
            }
        }
    }
}
