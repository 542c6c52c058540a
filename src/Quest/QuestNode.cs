using System;
using System.Collections.Generic;
using System.Linq;

namespace Flutter.Quest
{
	/// <summary>
	/// QuestNode represents a single Quest in a quest book
	/// </summary>
	[Serializable]
	public class QuestNode
	{
		/// <summary>
		/// Unique flag to identify Quest
		/// </summary>
		public string ID;
		/// <summary>
		/// Day is not serialised. CloneForSerialise still copies it, but only in memory.
		/// </summary>
		[NonSerialized]
		public int Day = 0;
		public bool IsStarted;
		public bool IsComplete;

		/// <summary>
		/// All Quests that must be completed before the current Quest is Complete.
		/// </summary>
		[NonSerialized]
		public IList<QuestNode> PreRequistes = new List<QuestNode>();

		/// <summary>
		/// Wheather all the prerequisites are required to start.
		/// If false, the quest can start with N number of prerequistes complete.
		/// This could be set from differnet events, action, quest completion etc.
		/// </summary>
		[NonSerialized]
		public bool RequireAllPrerequisitesToStart = true;

		/// <summary>
		/// The delegate that will run when the quest becomes active
		/// </summary>
		public Action OnActivateAction;

		/// <summary>
		/// The delegate that will run when the quest is completed
		/// </summary>
		public Action OnCompleteAction;

		/// <summary>
		/// The delegate that will run when the quest is deserialised into a completed state
		/// </summary>
		public Action OnCompleteDeserialiseAction;

		/// <summary>
		/// Constructor
		/// </summary>
		public QuestNode(string id, int day)
		{
			this.ID = id;
			this.Day = day;
		}

		/// <summary>
		/// Build a string description of this quest with its id and day
		/// </summary>
		public override string ToString()
		{
			return $"Quest:{this.ID} ({this.Day})";
		}

		/// <summary>
		/// Overrideable method to be called after Quests have been created
		/// </summary>
		public virtual void OnInit()
		{
		}

		/// <summary>
		/// Overrideable method that is called when the quest becomes active
		/// </summary>
		public virtual void OnActive()
		{
			if (this.OnActivateAction != null)
			{
				this.OnActivateAction();
			}
		}

		/// <summary>
		/// Overrideable method that is called when the quest is completed
		/// </summary>
		public virtual void OnComplete()
		{
			if (this.OnCompleteAction != null)
			{
				this.OnCompleteAction();
			}
		}

		/// <summary>
		///  Overrideable method that is called when the quest is deserialised into a completed state
		/// </summary>
		public virtual void OnCompleteDeserialise()
		{
			if (this.OnCompleteDeserialiseAction != null)
			{
				this.OnCompleteDeserialiseAction();
			}
			else
			{
				// With no deserialise action, resuming replays OnComplete, including any subclass
				// override.
				this.OnComplete();
			}
		}
		
		public virtual bool CheckCompleted()
		{
			// True when every prerequisite is complete. An empty list counts as complete.
			return !this.PreRequistes.Any(i => !i.IsComplete);
		}

		public QuestNode AddPrerequisite(QuestNode prerequisite)
		{
			this.PreRequistes.Add(prerequisite);
			return this;
		}

		/// <summary>
		/// Each Register method replaces the earlier delegate instead of adding to it, and returns
		/// this so calls can be chained.
		/// </summary>
		public QuestNode RegisterOnActivateAction(Action onActive)
		{
			this.OnActivateAction = onActive;
			return this;
		}

		public QuestNode RegisterOnCompleteAction(Action onComplete)
		{
			this.OnCompleteAction = onComplete;
			return this;
		}

		public QuestNode RegisterOnCompleteDeserialiseAction(Action onCompleteDeserialise)
		{
			this.OnCompleteDeserialiseAction = onCompleteDeserialise;
			return this;
		}

		public override bool Equals(object obj)
		{
			if (obj is QuestNode)
			{
				// Equality and hashing use only the ID, so nodes with the same ID are equal
				// whatever their state. The ID must be non-null and must not change while the node
				// is in a hashed collection.
				return this.ID.Equals((obj as QuestNode).ID);
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			return this.ID.GetHashCode();
		}

		public QuestNode CloneForSerialise()
		{
			// The clone keeps only the ID, Day and the two flags. Prerequisites and actions are
			// dropped.
			QuestNode questNode = new QuestNode(this.ID, this.Day);
			questNode.IsComplete = this.IsComplete;
			questNode.IsStarted = this.IsStarted;
			return questNode;
		}
	}
}
