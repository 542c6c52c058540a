using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Flutter.Enums;
using Zenject;

/// <summary>
/// Closes the journal when clicked
/// </summary>
public class PhotoBookmark : ClickableObject
{
	private JournalManager _journalManager;	
	private Vector3 _startingScale;

	public override UIPointerType PointerType
	{
		get
		{
			return UIPointerType.NoTool;
		}
	}

	[Inject]
	public void Initialise(JournalManager journalManager)
	{
		_journalManager = journalManager;
		// The scale captured here is the base for both tweens, so repeated hovers never compound.
		_startingScale = transform.localScale;
	}

	/// <summary>
	/// When clicked, close the journal
	/// </summary>
	public override void OnTargetClick()
	{
		// The journal is closed before the base click handling runs.
		_journalManager.CloseJournal();
		base.OnTargetClick();
	}

	/// <summary>
	/// When mousing over, scale the object up slightly to show it can be interacted with
	/// </summary>
	public override void OnTargetEnter()
	{
		// Stopping the running tween keeps enter and exit from fighting over the scale.
		iTween.Stop(gameObject);
		// Scales up by 10% over 0.25 seconds.
		iTween.ScaleTo(gameObject, _startingScale * 1.1f, 0.25f);
		base.OnTargetEnter();
	}

	/// <summary>
	/// When the mouse is off, undo the scale up
	/// </summary>
	public override void OnTargetExit()
	{
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, _startingScale, 0.25f);
		base.OnTargetExit();
	}

	public override bool ToolCanInteract(UITool tool)
	{
		// Only the Book tool can target the bookmark.
		return UITool.Book == tool;
	}
}
