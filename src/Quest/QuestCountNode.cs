using System.Linq;
using Flutter.Managers;
using UnityEngine;

namespace Flutter.Quest
{
	/// <summary>
	/// A custom quest node for handling a quest that has a specified number of sub-quests
	/// </summary>
	public class QuestCountNode : QuestNode
	{
		private int _subQuestCount;

		/// <summary>
		/// QuestCountNode constructor method, sets subquest count and ands the node to the tree
		/// </summary>
		/// <param name="id">The id of the quest node</param>
		/// <param name="day">The day the node is on</param>
		/// <param name="subQuestCount">The number of subquests that must be completed for the node to be complete</param>
		public QuestCountNode(string id, int day, int subQuestCount) : base(id, day)
		{
			_subQuestCount = subQuestCount;
			// The node can start before all of its prerequisites are complete.
			RequireAllPrerequisitesToStart = false;
		}

		/// <summary>
		/// Checks compelted state of the node
		/// </summary>
		/// <returns>True when at least the required number of prerequisites are complete</returns>
		public override bool CheckCompleted()
		{
			// Any mix of completed prerequisites counts. For example, with 5 prerequisites and a
			// count of 3, any 3 completed ones are enough. A count of 0 or less is always
			// complete.
			return PreRequistes.Count(i => i.IsComplete) >= _subQuestCount;
		}
	}
}
