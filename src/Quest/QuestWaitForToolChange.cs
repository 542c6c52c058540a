/*
 * Completes once the current tool differs from the one given.
 */
using Flutter.Enums;
using Flutter.Managers;

namespace Flutter.Quest
{
    public class QuestWaitForToolChange : QuestNode
    {
        private ToolManager _toolManager;
        private UITool _toolToChangeFrom;

        public QuestWaitForToolChange(string id, int day, ToolManager toolManager, UITool tool) : base(id, day)
        {
            _toolManager = toolManager;
            _toolToChangeFrom = tool;
        }

        public override bool CheckCompleted()
        {
            // Returns true as soon as the current tool is different, including when it already
            // differs at activation.
            return !(_toolManager.CurrentTool == _toolToChangeFrom);
        }
    }
}
