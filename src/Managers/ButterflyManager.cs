/*
 * Spawns butterflies from data and tracks the single butterfly the player is inspecting. Spawning
 * looks up ButterflyData in the DataManager and has the injected factory create a controller at a
 * spawn point with a random rotation. Inspection works as a one-slot state: InspectButterfly
 * claims the slot and puts the butterfly's AI into inspection mode. ReleaseButterfly clears the
 * slot only once the butterfly is no longer flying in.
 */
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
    public class ButterflyManager
    {
        private DataManager _dataManager;
        private ButterflyController.Factory _butterflyFactory;
        private AudioManager _audioManager;
        /// <summary>
        /// Null when nothing is being inspected; only one butterfly can hold this slot at a time.
        /// </summary>
        private ButterflyController _currentlyInspectedButterfly;

        public bool IsButterflyBeingInspected
        {
            get { return _currentlyInspectedButterfly != null;}
        }

        [Inject]
        public void Initialise(DataManager dataManager, AudioManager audioManager, ButterflyController.Factory butterflyFactory)
        {
            _dataManager = dataManager;
            _audioManager = audioManager;
            _butterflyFactory = butterflyFactory;
        }

        public bool InspectButterfly(ButterflyController butterflyTarget, UITool tool = UITool.InspectStick)
        {
            // Refuses while another butterfly is inspected or when any tool other than the inspect
            // stick is used, and returns false so the caller can react.
            if (_currentlyInspectedButterfly == null && tool == UITool.InspectStick)
            {
                _currentlyInspectedButterfly = butterflyTarget;
                _audioManager.PlayOneShot("event:/SFX/World Sounds/ButterflyFliesToPerch",  butterflyTarget.transform.position);
                butterflyTarget.AI.SetInspectionMode(true);
                return true;
            }
            return false;
        }

        public ButterflyController CurrentlyInspectedButterfly()
        {
            // The slot can be filled while the controller does not yet report IsBeingInspected, so
            // this may return null even when IsButterflyBeingInspected is true.
            if (_currentlyInspectedButterfly != null && _currentlyInspectedButterfly.IsBeingInspected)
                return _currentlyInspectedButterfly;

            return null;
        }

        public ButterflyInstance AddButterfly(string butterflyID)
        {
            ButterflyData buttterflyData = _dataManager.GetButterflyByID(butterflyID);
            if (buttterflyData != null)
                return AddButterfly(buttterflyData);

            // An unknown ID yields null and nothing is spawned.
            return null;
        }

        public ButterflyInstance AddButterfly(ButterflyData data)
        {
            ButterflyInstance butterflyInstance = new ButterflyInstance(data);
            BuildButterflyInstanceInWorld(butterflyInstance);
            return butterflyInstance;
        }

        private Vector3 FindRandomButterflyPoint()
        {
            // Every butterfly spawns at the same fixed point, (10, 15, 15).
            Vector3 worldPoint = new Vector3(10f, 15f, 15f);
            return worldPoint;
        }

        private Vector3 GetRandomRotationEuler()
        {
            // The int overload of Random.Range excludes its upper bound, so pitch is a whole
            // number from -80 to 79 and yaw from 0 to 359, with no roll.
            float randomX = Random.Range(-80, 80);
            float randomY = Random.Range(0, 360);
            Vector3 spawnRotationEulers = new Vector3(randomX, randomY, 0);
            return spawnRotationEulers;
        }

        private void BuildButterflyInstanceInWorld(ButterflyInstance instance)
        {
            // The detail is looked up again by the instance's ButterflyID, so the controller gets
            // the DataManager's entry for that ID.
            instance.ButterflyDetail = _dataManager.GetButterflyByID(instance.ButterflyID);
            instance.Controller = _butterflyFactory.Create(instance.ButterflyDetail,
                                                                FindRandomButterflyPoint(),
                                                                GetRandomRotationEuler());
        }

        public void ReleaseButterfly()
        {
            // A butterfly still flying to the inspection point cannot be released; the call then
            // does nothing.
            if (_currentlyInspectedButterfly != null && _currentlyInspectedButterfly.IsFlyingToInspect == false)
            {
                _currentlyInspectedButterfly.AI.SetInspectionMode(false);
                _currentlyInspectedButterfly = null;
            }

            
        }
    }
}
