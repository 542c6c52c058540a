/*
 * Guides the first butterfly photo. Activation starts a coroutine on the camera prop that waits,
 * shows a pickup hint, waits until the Camera tool is available, removes the prop, and then polls
 * the journal until the butterfly is photographed. OnInit collects spawn points under the quest
 * root, and completion, whether live or restored from a save, places one butterfly at each of
 * them.
 */
#region usings
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Managers;
using Flutter.UI;
using Flutter.Data;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#endregion

namespace Flutter.Quest
{
    public class QuestFirstButterflyPhotoExploration : QuestNode
    {
        #region fields

        SceneSettings _sceneSettings;
        ButterflyManager _butterflyManager;
        JournalManager _journalManager;
        ToolManager _toolManager;
        HintText.Factory _hintFactory;
        CameraModel _cameraModel;
        HintText _pickupHint;
        
        /// <summary>
        /// Filled by LoadNodes from the children of the "SpawnPoints" transform. SpawnButterflies
        /// adds one butterfly per entry.
        /// </summary>
        List<Transform> _spawnPointsNodes = new List<Transform>();

        string _butterflyId;

        #endregion

        #region public API

        public QuestFirstButterflyPhotoExploration(string id, int day, 
            string butterflyId,
            JournalManager journalManager,
            ToolManager toolManager,
            SceneSettings sceneSettings,
            HintText.Factory hintFactory,
            ButterflyManager butterflyManager)
            : base(id, day)
        {
            ID = id;
            _journalManager = journalManager;
            _toolManager = toolManager;
            _sceneSettings = sceneSettings;
            _hintFactory = hintFactory;
            _butterflyManager = butterflyManager;
            _butterflyId = butterflyId;

            // The camera prop is looked up once, by child name, under the quest root from the
            // scene settings.
            _cameraModel = _sceneSettings.QuestFirstButterflyRoot.SearchForNamedChild<CameraModel>("Camera");
        }

        public override void OnActive()
        {
            _cameraModel.StartCoroutine(DeferPickupCamera());
        }

        IEnumerator DeferPickupCamera()
        {
            //butterfly gets stuck when immediately hidden, so defer this
            yield return new WaitForSeconds(5.0f);
            _cameraModel.EnableCollider(true);
            // The hint is attached to the camera prop's transform, 0.4 units above it, with the
            // given scale vector. PromptUseTool decides when it becomes visible.
            _pickupHint = _hintFactory.Create("Pick Up Camera", true, _cameraModel.transform, Vector3.up * 0.4f, new Vector3(2.5f,1.0f,1.0f));

            // Waits until the Camera tool has been picked up, and only then removes the prop.
            yield return _cameraModel.StartCoroutine(PromptUseTool(UITool.Camera));
            _cameraModel.DestroySelf();

            yield return _cameraModel.StartCoroutine(WaitForButterflyPhoto());
        }

        public override void OnInit()
        {
            // Must run before completion, or the spawn list is empty and no butterflies appear.
            // Each call appends the children again.
            LoadNodes();
        }

        void LoadNodes()
        {
            Transform spawnPoints = _sceneSettings.QuestFirstButterflyRoot.Find("SpawnPoints");
            // If the root has no "SpawnPoints" child, the list stays empty.
            if (spawnPoints != null)
            {
                for (int i = 0; i < spawnPoints.childCount; ++i)
                {
                    _spawnPointsNodes.Add(spawnPoints.GetChild(i));
                }
            }
        }

        void SpawnButterflies()
        {
            foreach (var transform in _spawnPointsNodes)
            {
                var butterfly = _butterflyManager.AddButterfly(_butterflyId);
                // Each butterfly takes both position and rotation from its spawn point.
                butterfly.Controller.transform.SetPositionAndRotation(transform.position, transform.rotation);
            }
        }

        public override void OnComplete()
        {
            base.OnComplete();

            // Uses Unity's object truth test, so a hint that was already destroyed is not
            // destroyed again.
            if (_pickupHint)
            {
                _pickupHint.Destroy();
            }

            SpawnButterflies();
        }

        public override bool CheckCompleted()
        {
            return _journalManager.IsButterflyDocumented(_butterflyId, ButterflyDocumentationState.Photographed);
        }

        /// <summary>
        /// On load of a completed save, the pickup sequence is skipped: the prop is removed and the
        /// butterflies are spawned directly.
        /// </summary>
        public override void OnCompleteDeserialise()
        {
            base.OnCompleteDeserialise();
            _cameraModel.DestroySelf();
            SpawnButterflies();
        }
        #endregion

        IEnumerator WaitForButterflyPhoto()
        {
            if (_pickupHint != null)
            {
                _pickupHint.Destroy();
            }

            // Polls every 0.1 s using the same test as CheckCompleted.
            while (!_journalManager.IsButterflyDocumented(_butterflyId, ButterflyDocumentationState.Photographed))
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        IEnumerator PromptUseTool(UITool tool, GodRay godRay = null)
        {
            float t = 0;
            bool showingHint = false;

            // Polls every 0.05 s and adds each wait to t. The hint becomes visible once t passes
            // 2.5, after about fifty polls without the tool.
            while (!_toolManager.AvailableTools.Contains(tool))
            {
                yield return new WaitForSeconds(0.05f);
                t += 0.05f;

                if (_pickupHint != null && !showingHint && t > 2.5f)
                {
                    _pickupHint.gameObject.SetActive(true);
                    showingHint = true;
                }
            }

            // The hint is hidden once the tool is available, whether or not it was ever shown.
            if (_pickupHint != null)
            {
                _pickupHint.gameObject.SetActive(false);
            }
        }

    }
}
