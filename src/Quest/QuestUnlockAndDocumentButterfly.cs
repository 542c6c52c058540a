/*
 * Spawns one scripted quest butterfly at the "StartRestingSpot" node, can fly it along a path, and
 * waits until it is observed before recording its discovery and handing it back to its AI.
 * LoadNodes runs from the base OnInit and reads the scene nodes. OnActive creates the butterfly
 * and gives PerformActionSequence to its AI as a custom action. That coroutine runs, in order, the
 * path flight, the god ray, the observation wait and the moves after observation. Observation is
 * reached through TriggerButterflyObserved, the controller's HasBeenObserved flag, or a journal
 * entry already marked Discovered.
 */
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Extensions;
using Flutter.Managers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = Flutter.Core.Logger.Logger;
using Flutter.UI;
using Factory = Flutter.UI.GodRay.Factory;
using Flutter.Enums;

namespace Flutter.Quest
{
    public class QuestUnlockAndDocumentButterfly : QuestUnlockButterflyBase
    {
        /// <summary>
        /// Set only by TriggerButterflyObserved. It is one of three conditions that end the polling
        /// loop in WaitForButterflyObserved.
        /// </summary>
        private bool _isObserved;
        private Transform _favouriteSpot;
        /// <summary>
        /// Holds world positions copied from the FlightPath children. It stays empty when that node
        /// is absent, so PerformActionSequence skips the path flight.
        /// </summary>
        private IList<Vector3> _flightPath = new List<Vector3>();
        /// <summary>
        /// Stays null when the quest node has no FlyToAfterObservedPoint child, and then no flight
        /// happens after observation.
        /// </summary>
        private Vector3? _flyToAfterObservedPoint;
        private ButterflyInstance _butterfly;
        private Transform _startRestingSpot;
        private Action _actionOnObserve;

        public QuestUnlockAndDocumentButterfly(string id, int day
                                               , DataManager dataManager, ButterflyManager butterflyManager, JournalManager journalManager
                                               , Factory godRayFactory
                                               , string butterflyID, string attractionType
                                               , Transform questNode, Action observedAction = null) 
            : base(id, day, dataManager, butterflyManager, journalManager,
                   godRayFactory, 
                   butterflyID, attractionType, questNode)
        {
            // The base class does not make a god ray on activation because PerformActionSequence
            // makes it later, at the butterfly's position once any path flight has finished.
            CreateGodrayOnActive = false;

            _actionOnObserve = observedAction;
        }

        /// <summary>
        /// Returns null until OnActive has created the butterfly.
        /// </summary>
        public ButterflyController QuestButterfly
        {
            get
            {
                if (_butterfly != null)
                {
                    return _butterfly.Controller;
                }

                return null;
            }
        }

        protected override void LoadNodes()
        {
            _startRestingSpot = _questNode.SearchForNamedChild("StartRestingSpot");
            // Points the start position at the resting spot so that god ray and discovery calls
            // have a position before the butterfly exists. OnActive later replaces it with the
            // butterfly's own transform.
            SetStartPosition(_startRestingSpot);

            // FlightPath and FavouriteSpot are looked up under the resting spot, while
            // FlyToAfterObservedPoint is looked up under the quest node.
            var flightPath = _startRestingSpot.SearchForNamedChild("FlightPath");
            if (flightPath)
            {
                _flightPath = new List<Vector3>();
                for (int i = 0; i < flightPath.childCount; i++)
                {
                    // The butterfly flies the path in child order.
                    _flightPath.Add(flightPath.GetChild(i).position);
                }
            }

            _favouriteSpot = _startRestingSpot.SearchForNamedChild("FavouriteSpot");

            var moveAfterObserved = _questNode.SearchForNamedChild("FlyToAfterObservedPoint");
            if (moveAfterObserved != null)
            {
                _flyToAfterObservedPoint = moveAfterObserved.position;
            }

            // Called last, so the base class loads the spawn points after this class has set the
            // start position.
            base.LoadNodes();
        }

        public override void OnActive()
        {
            Debug.LogFormat("Quest({0}) creating {1}", ID, _butterflyId);

            _butterfly = _butterflyManager.AddButterfly(_butterflyId);
            // The butterfly is parented with zero local offset and identity rotation, so it sits
            // exactly on the resting spot and moves with it.
            _butterfly.Controller.transform.SetParent(_startRestingSpot);
            _butterfly.Controller.transform.localPosition = Vector3.zero;
            _butterfly.Controller.transform.localRotation = Quaternion.identity;

            SetStartPosition(_butterfly.Controller.transform);
            if (!string.IsNullOrEmpty(_questAttractionType))
            {
                _butterfly.Controller.ButterflyData.AddAttractionType(_questAttractionType);
            }
            
            // Hands the whole scripted sequence to the butterfly's AI under a name that includes
            // the butterfly id.
            _butterfly.Controller.AI.AddCustomAction(String.Format("QuestUnlockAndDocumentButterfly({0})", _butterflyId)
                                                      , false
                                                      , true
                                                      , customAction: PerformActionSequence);
            base.OnActive();
        }

        private IEnumerator PerformActionSequence(ButterflyController controller)
        {
            yield return new WaitForSeconds(0.0f);

            if (_flightPath.Any())
            {
                // Waits for the whole path flight to finish before the god ray appears at the
                // landing position.
                yield return controller.StartCoroutine(controller.AI.FlyOnPath(_flightPath, true, false));
            }

            // Passing the transform also makes it the start position, so the ray and the discovery
            // position match where the butterfly is at that moment.
            CreateGodray(_butterfly.Controller.transform);

            // Blocks until observed. ButterflyFirstObserved then records the discovery, fades the
            // god ray and runs the optional callback.
            yield return controller.StartCoroutine(WaitForButterflyObserved());

            ButterflyFirstObserved();

            if (_flyToAfterObservedPoint.HasValue)
            {
                yield return _butterfly.Controller.AI.FlyToPoint(_flyToAfterObservedPoint.Value);
            }

            if(_favouriteSpot != null)
            {
                // The favourite landing spot is assigned only after observation, and OnComplete
                // clears it again.
                _butterfly.Controller.AI.FavouriteLandingSpot = _favouriteSpot;
            }

            // Ends the sequence by switching the AI's current action to Unsure.
            _butterfly.Controller.AI.SetCurrentAction(ButterflyAI.ButterflyActions.Unsure);
        }

        public void TriggerButterflyObserved()
        {
            _isObserved = true;
        }

        private IEnumerator WaitForButterflyObserved()
        {
            yield return new WaitForSeconds(0.0f);

            // The idle action starts as its own coroutine and is not awaited, so the observation
            // loop below runs alongside it.
            _butterfly.Controller.StartCoroutine(_butterfly.Controller.AI.RunSharedIdleAction(0f));

            _butterfly.Controller.FocusTimer = 0.15f;
            // Polls every 0.5 seconds. If the journal already lists the butterfly as Discovered,
            // the loop exits on its first check.
            while (_isObserved == false
                   && _butterfly.Controller.HasBeenObserved == false
                   && !_journalManager.IsButterflyDocumented(_butterflyJournalId, ButterflyDocumentationState.Discovered))
            {
                yield return new WaitForSeconds(0.5f);
            }

            // Butterflies at the regular spawn points appear only once the quest butterfly has
            // been observed.
            SpawnButterflies(false);
        }

        public override bool CheckCompleted()
        {
            return IsButterflyFullyUnlocked();
        }

        public override void OnComplete()
        {
            // Clears the landing spot only when this quest could have set one.
            if (_butterfly != null && _favouriteSpot != null)
            {
                _butterfly.Controller.AI.FavouriteLandingSpot = null;
            }

            base.OnComplete();
        }

        protected override void ButterflyFirstObserved()
        {
            base.ButterflyFirstObserved();
            if (_actionOnObserve != null)
            {
                _actionOnObserve();
            }
        }
    }
}
