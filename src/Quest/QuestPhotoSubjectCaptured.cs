/*
 * Completes once the camera manager reports a photo that contains every flag of the target
 * subject.
 */
using UnityEngine;
using Flutter.Managers;
using Flutter.Enums;

namespace Flutter.Quest
{
    public class QuestPhotoSubjectCaptured : QuestNode
    {
        #region fields

        bool _isCaptured;
        CameraSubject _subject;
        CameraManager _cameraManager;

        #endregion

        #region public API

        public QuestPhotoSubjectCaptured(string id, int day, CameraSubject photoSubject, CameraManager cameraManager) : base(id, day)
        {
            _subject = photoSubject;
            _cameraManager = cameraManager;
            // Subscribed in the constructor, so a matching capture before activation also sets the
            // flag.
            _cameraManager.OnPhotoSubjectCaptured += HandlePhotoSubjectCaptured;
        }

        private void HandlePhotoSubjectCaptured(CameraSubject cameraSubject)
        {
            // All bits of _subject must be present. For a target A|B, a capture of A|B|C matches,
            // but a capture of A alone does not.
            if ((_subject & cameraSubject) == _subject)
            {
                _isCaptured = true;
            }
        }

        public override bool CheckCompleted()
        {
            return _isCaptured;
        }
        #endregion
    }
}
