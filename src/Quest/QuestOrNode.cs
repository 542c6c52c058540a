using System.Linq;

namespace Flutter.Quest
{
    // A node that will be complete if any one of the prerequisites are met
    public class QuestOrNode : QuestNode
    {
        public QuestOrNode(string id, int day) : base(id, day) {
            RequireAllPrerequisitesToStart = false;
        }

        /// <summary>
        /// Completes as soon as any prerequisite is complete; with no prerequisites it never
        /// completes.
        /// </summary>
        public override bool CheckCompleted () {
            return PreRequistes.Any((QuestNode i) => {
                return i.IsComplete;
            });
        }
    }
}
