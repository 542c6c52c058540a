/*
 * Completes when the player selects a given tool. Activation can play an optional voice clip and,
 * if both a god ray factory and a position were given, show a god ray that fades once the tool
 * becomes available.
 */
using Flutter.Debugging;
using Flutter.Enums;
using Flutter.Managers;
using Flutter.UI;
using UnityEngine;

namespace Flutter.Quest
{
    public class QuestSelectTool : QuestNode
    {
        #region fields
        ToolManager _toolManager;
        AudioManager _audio;

        UITool _tool;
        string _voiceClipOnActive;

        GodRay.Factory _godrayFactory;
        GodRay _godRay;
        Vector3? _godRayPosition;
        #endregion

        #region public API
        public QuestSelectTool(string id, int day,
            UITool tool, string voiceClipOnActive, AudioManager audio, ToolManager toolManager, GodRay.Factory godrayFactory = null, Vector3? godRayPosition = null) : base(id, day)
        {
            _audio = audio;
            _toolManager = toolManager;
            _tool = tool;
            _voiceClipOnActive = voiceClipOnActive;
            _godrayFactory = godrayFactory;
            _godRayPosition = godRayPosition;
        }

        public override void OnActive()
        {
            // A null or empty clip name plays nothing.
            if (!string.IsNullOrEmpty(_voiceClipOnActive))
            {
                _audio.PlayOneShot(_voiceClipOnActive, 0f);
            }

            // Both optional constructor arguments must be supplied for the ray to appear.
            if (_godrayFactory != null && _godRayPosition.HasValue)
            {
                _godRay = _godrayFactory.Create(_godRayPosition.Value, null);
            }

            base.OnActive();
        }

        public override bool CheckCompleted()
        {
            // The ray fades when the tool becomes available, which can be before it is selected.
            if (_godRay != null && _toolManager.AvailableTools.Contains(_tool))
            {
                _godRay.FadeAndDestroy();
            }
            // Completion needs the tool to be the current one, not just available.
            return _toolManager.CurrentTool == _tool;
        }

        public override void OnComplete()
        {
            // Clears the highlight on the Book tool, whichever tool this node targets.
            _toolManager.HighlightTool(UITool.Book, false);
            base.OnComplete();
        }

        #endregion
        
    }
}
