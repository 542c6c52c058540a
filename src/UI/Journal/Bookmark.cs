/*
 * A clickable journal tab tied to a butterfly ID or, once a DiaryBookmarkManager is attached, to a
 * diary day. The nested factory creates the tab, parents it and then sets it up in a fixed order:
 * ID, reset flag, particle, collider. The particle step needs both the injected JournalManager and
 * the ID, so the ID must be set before it. Hovering grows the tab by ten percent and restores it,
 * but only while a manager is attached. A click may first open the reset options, then goes to the
 * manager with DayNumber, or otherwise opens the butterfly's page.
 */
using Flutter.Data;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.UI.Journal
{
	[RequireComponent(typeof(BoxCollider))]
	public class Bookmark : ClickableObject
	{
		public Vector3 RightPosition;
		public Vector3 LeftPosition;
		public int DayNumber = 1;

		private DiaryBookmarkManager _bookmarkManager;
		public GameObject AssociatedTab;
		private BoxCollider _boxCollider;
		public string _butterflyID;
		protected JournalManager _journalManager;
		protected HintText.Factory _hintTextFactory;
		protected HintText _hintText;
		private Vector3 _originalScale;
		private Vector3 _scaleToTarget;
		private ParticleSystem _bookmarkParticle;
		private ResetGame _resetGame;
		private bool _resetBookmark;

		public class Factory : Factory<Bookmark>
		{
			public Bookmark Create(Vector3 colliderDimensions, Transform parent, string butterflyID, bool resetBookmark = false)
			{
				// Zenject's factory injects the new instance here, so Initialise has run before
				// EnableParticle below uses _journalManager and the particle.
				var bookmark = base.Create();
				if (parent != null)
				{
					bookmark.transform.SetParent(parent);
					// The local transform is reset after parenting so the tab sits at the parent's
					// origin, at unit scale and with no rotation.
					bookmark.transform.localScale = Vector3.one;
					bookmark.transform.localRotation = Quaternion.identity;
					bookmark.transform.localPosition = Vector3.zero;
				}

				bookmark.SetButterflyID(butterflyID);
				bookmark.SetResetStatus(resetBookmark);
				bookmark.EnableParticle();
				bookmark.SetColliderDimensions(colliderDimensions);
				return bookmark;
			}
		}

		public override UIPointerType PointerType
		{
			get
			{
				// Without a manager the pointer type is Detach; with one attached it is NoTool.
				if (_bookmarkManager == null)
				{
					return UIPointerType.Detach;
				}

				return UIPointerType.NoTool;
			}
		}

		public override bool ToolCanInteract(UITool tool)
		{
			return tool == UITool.Book;
		}

		protected override void Start()
		{
			base.Start();
			_originalScale = transform.localScale;
			// The hover target is ten percent larger than the scale at Start, so a scale of
			// (1,1,1) hovers at (1.1,1.1,1.1).
			_scaleToTarget = transform.localScale * 1.1f;
		}

		[Inject]
		protected virtual void Initialise(JournalManager journalManager, HintText.Factory hintTextFactory, ResetGame resetGame)
		{
			_journalManager = journalManager;
			_hintTextFactory = hintTextFactory;
			_bookmarkParticle = transform.SearchForNamedChild<ParticleSystem>("InBookParticle");
			_resetGame = resetGame;
		}

		public void SetButterflyID(string butterflyID)
		{
			_butterflyID = butterflyID;
		}

		public void EnableParticle()
		{
			ButterflyDocumentationState documentationState = _journalManager.GetButterflyDocumentationState(_butterflyID);
			// NewData is tested as a bit flag, so other flags may be set alongside it. The stop
			// call clears particles already emitted, including those of child systems.
			if ((documentationState & ButterflyDocumentationState.NewData) == ButterflyDocumentationState.NewData)
			{
				_bookmarkParticle.Play();
			}
			else
			{
				_bookmarkParticle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
			}
		}

		public void AttachMananger(DiaryBookmarkManager bookmarkManager)
		{
			_bookmarkManager = bookmarkManager;
		}

		public override void OnTargetEnter()
		{
			if (_bookmarkManager != null)
			{
				// Running tweens are stopped first so that the enter and exit scale tweens do not
				// compete.
				iTween.Stop(gameObject);
				iTween.ScaleTo(gameObject, _scaleToTarget, 0.1f);
			}
		}

		public override void OnTargetExit()
		{
			if (_bookmarkManager != null)
			{
				iTween.Stop(gameObject);
				iTween.ScaleTo(gameObject, _originalScale, 0.1f);
			}
		}

		private void SetResetStatus(bool resetBookmark)
		{
			_resetBookmark = resetBookmark;
		}

		public override void OnTargetClick()
		{
			// The reset prompt does not end the click: the manager or page branch below still
			// runs.
			if (_resetBookmark)
			{
				_resetGame.DisplayOptions();
			}

			if (_bookmarkManager != null)
			{
				_bookmarkManager.OnClick(DayNumber);
			}
			else if (!string.IsNullOrEmpty(_butterflyID))
			{
				_journalManager.OpenButterflyPage(_butterflyID);
			}

			base.OnTargetClick();
		}

		private void SetColliderDimensions(Vector3 colliderDimensions)
		{
			if (_boxCollider == null)
			{
				_boxCollider = GetComponent<BoxCollider>();
			}

			// Only x and y come from the caller; the depth is fixed at 200.
			_boxCollider.size = new Vector3(colliderDimensions.x, colliderDimensions.y, 200f);
		}

		public void AddHintText(string hintText)
		{
			if (string.IsNullOrEmpty(hintText))
			{
				return;
			}

			_hintText = _hintTextFactory.CreateBookHint(hintText, transform, new Vector3(0, 50, 0));
			// The hint is created hidden, and the coroutine shows it with its text after five
			// seconds.
			_hintText.EnableText(false, null, null, true);
			StartCoroutine(ShowHintText(hintText));
		}

		private System.Collections.IEnumerator ShowHintText(string hintText)
		{
			yield return new WaitForSeconds(5f);

			_hintText.EnableText(true, hintText, null, false);
		}
	}
}
