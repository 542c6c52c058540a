/*
 * Shared base for quests that unlock a butterfly species. It parses the species id, which may be
 * written as "primary|alternate", resolves the journal id, loads spawn points from the quest node,
 * spawns extra butterflies, shows a god ray and records the first discovery. OnInit resolves the
 * journal id and calls the overridable LoadNodes. Subclasses must set a start position there,
 * because CreateGodray and ButterflyFirstObserved read it. OnActive spawns the initial set.
 * OnCompleteDeserialise rebuilds the finished state when a completed quest is loaded.
 * IsButterflyFullyUnlocked judges completion through the journal.
 */
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.UI;
using Factory = Flutter.UI.GodRay.Factory;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logger = Flutter.Core.Logger.Logger;

namespace Flutter.Quest
{
    public abstract class QuestUnlockButterflyBase : QuestNode
    {
        protected Transform _questNode;

        protected ButterflyManager _butterflyManager;
        private DataManager _dataManager;
        protected JournalManager _journalManager;

        protected Factory _godRayFactory;

        protected string _butterflyId;
        /// <summary>
        /// Equals _butterflyId when no "|" is given, so the alternation in SpawnButterflies then
        /// repeats one species.
        /// </summary>
        protected string _alternateButterflyId;
        protected bool _alternateButterflies;
        protected string _butterflyJournalId;

        protected string _questAttractionType;

        /// <summary>
        /// The position used for the god ray and for the journal discovery. It stays null until a
        /// subclass or CreateGodray sets it.
        /// </summary>
        private Transform _startPosition;
        private GodRay _godRay;

        private IList<Transform> _spawnPoints = new List<Transform>();
        private IList<Transform> _initialSpawnPoints = new List<Transform>();

        /// <summary>
        /// Subclasses set this to false when they create the god ray themselves at a later point.
        /// </summary>
        protected bool CreateGodrayOnActive = true;

        protected QuestUnlockButterflyBase(string id, int day
                                           , DataManager dataManager, ButterflyManager butterflyManager
                                           , JournalManager journalManager
                                           , Factory godRayFactory
                                           , string butterflyID, string attractionType
                                           , Transform questNode)
            : base(id, day)
        {
            _dataManager = dataManager;
            _butterflyManager = butterflyManager;
            _journalManager = journalManager;

            _godRayFactory = godRayFactory;

            // For example, "A|B" gives the primary id A and the alternate B. Only the first two
            // segments are read, so in "A|B|C" the C is ignored.
            if (butterflyID.Contains("|"))
            {
                var split = butterflyID.Split('|');
                _butterflyId = split[0];
                _alternateButterflyId = split[1];
            }
            else
            {
                _butterflyId = butterflyID;
                _alternateButterflyId = butterflyID;
            }
            _questAttractionType = attractionType;

            _questNode = questNode;
        }

        protected virtual void LoadNodes()
        {
            var spawnPoints = _questNode.SearchForNamedChild("SpawnPoints");
            // The quest node needs a SpawnPoints child. InitialSpawnPoints may be missing, which
            // leaves the initial list empty.
            for (int i = 0; i < spawnPoints.childCount; i++)
            {
                _spawnPoints.Add(spawnPoints.GetChild(i));
            }
            var initialSpawnPoints = _questNode.SearchForNamedChild("InitialSpawnPoints");
            if(initialSpawnPoints != null)
            {
                for(int i = 0; i < initialSpawnPoints.childCount; i++)
                {
                    _initialSpawnPoints.Add(initialSpawnPoints.GetChild(i));
                }
            }
        }

        public override void OnInit()
        {
            // The journal id comes from the primary id's data entry, so discovery and unlock
            // checks use that entry even when alternates spawn.
            _butterflyJournalId = _dataManager
                .GetButterflyByID(_butterflyId)
                .JournalID;

            LoadNodes();
        }

        protected void CreateGodray(Transform position = null)
        {
            if (position != null)
            {
                SetStartPosition(position);
            }

            if (_godRayFactory != null)
            {
                // With no factory no ray is made. Otherwise _startPosition must already be set.
                _godRay = _godRayFactory.Create(_startPosition.position);
            }
        }

        protected virtual void ButterflyFirstObserved()
        {
            // Logs the discovery at the start position, not at wherever the player is looking.
            _journalManager.AddButterflyDiscoveryByID(_butterflyJournalId, _startPosition.position);

            if (_godRay != null)
            {
                _godRay.FadeAndDestroy();
            }
        }

        public override void OnCompleteDeserialise()
        {
            // Both spawn sets are restored together because on load the observation step has
            // already happened. The closing call is QuestNode's OnComplete, so subclass OnComplete
            // overrides do not run on this path.
            SpawnButterflies(true);
            SpawnButterflies(false);

            _journalManager.PostDeserialiseButterfly(_butterflyJournalId, Day);

            base.OnComplete();
        }

        public override void OnActive()
        {
            SpawnButterflies(true);
            if (CreateGodrayOnActive == true)
            {
                CreateGodray();
            }
            
            base.OnActive();
        }

        protected void SetStartPosition(Transform startPosition)
        {
            _startPosition = startPosition;
        }

        protected bool IsButterflyFullyUnlocked()
        {
            // Passes Inspected and Photographed combined into one flag value.
            return _journalManager.IsButterflyDocumented(_butterflyJournalId, ButterflyDocumentationState.Inspected | ButterflyDocumentationState.Photographed);
        }

        protected void SpawnButterflies(bool isInitialSpawn)
        {
            // The flag is toggled before each use, so with three points the spawns are alternate,
            // primary, alternate.
            var useAlternate = false;
            IList<Transform> spawnTarget = isInitialSpawn ? _initialSpawnPoints : _spawnPoints;
            foreach (var spawnPoint in spawnTarget)
            {
                useAlternate = !useAlternate;
                var butterfly = _butterflyManager.AddButterfly(useAlternate ? _alternateButterflyId : _butterflyId);
                if (!string.IsNullOrEmpty(_questAttractionType))
                {
                    butterfly.Controller.ButterflyData.AddAttractionType(_questAttractionType);
                }

                butterfly.Controller.transform.SetPositionAndRotation(spawnPoint.position, spawnPoint.rotation);
                // A spawn point with exactly one child sends its butterfly to that child's
                // position and then sets it to Unsure. Points with no children or with several
                // leave it where it spawned.
                if (spawnPoint.childCount == 1)
                {
                    var flyToTarget = new ButterflyFlyToPointAI(butterfly.Controller,
                                                                spawnPoint.GetChild(0).position,
                                                                ButterflyAI.ButterflyActions.Unsure);
                    flyToTarget.Start();
                }
            }
        }
    }
}
