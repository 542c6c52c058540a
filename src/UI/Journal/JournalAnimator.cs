/*
 * Wraps the Animator on the same object. Trigger methods start the case, journal and page-flip
 * transitions, and query methods report whether named states on layer 0 have nearly finished.
 * Trigger IDs are hashed once per instance. Callers poll the query methods after setting a
 * trigger, and ResetAllTriggers clears every trigger this class sets so that stale ones do not
 * fire later.
 */
using System.Linq;
using UnityEngine;

namespace Flutter.UI.Journal
{
	public class JournalAnimator : MonoBehaviour
	{
		private readonly int _closeCase = Animator.StringToHash("CloseCase");
		private readonly int _openCase = Animator.StringToHash("OpenCase");

		private readonly int _openJournal = Animator.StringToHash("OpenJournal");
		private readonly int _closeJournal = Animator.StringToHash("CloseJournal");
		private readonly int _pageFlipLeft1 = Animator.StringToHash("PageFlipLeft1");
		private readonly int _pageFlipLeft2 = Animator.StringToHash("PageFlipLeft2");
		private readonly int _pageFlipRight1 = Animator.StringToHash("PageFlipRight1");
		private readonly int _pageFlipRight2 = Animator.StringToHash("PageFlipRight2");
		private readonly int _closeAll = Animator.StringToHash("CloseAll");

		private Animator _animator;

		private void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		public bool CaseIsClosed()
		{
			var animState = _animator.GetCurrentAnimatorStateInfo(0);

			if (animState.IsName("Journal Close"))
			{
				var normalizedTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				// Only the fractional part of normalizedTime is compared, so completed loops are
				// ignored. For example, 2.99 gives 0.99, which is past 0.98, so the result is
				// true.
				return (normalizedTime - Mathf.Floor(normalizedTime)) > 0.98f;
			}

			if (animState.IsName("Journal Close Cover"))
			{
				var normalizedTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				return (normalizedTime - Mathf.Floor(normalizedTime)) > 0.98f;
			}

			// Any other current state on layer 0 counts as not closed.
			return false;
		}

		public bool JournalIsOpen()
		{
			var animState = _animator.GetCurrentAnimatorStateInfo(0);

			if (animState.IsName("Journal Open Cover"))
			{
				var normalizedTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				// The open-cover check uses a looser 0.9 threshold than the 0.98 used by the case
				// checks.
				return (normalizedTime - Mathf.Floor(normalizedTime)) > 0.9f;
			}

			return false;
		}

		public bool CaseIsOpen()
		{
			var animState = _animator.GetCurrentAnimatorStateInfo(0);

			if (animState.IsName("Journal Open Case"))
			{
				var normalizedTime = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
				return (normalizedTime - Mathf.Floor(normalizedTime)) > 0.98f;
			}

			return false;
		}
		
		public void OpenOuterCase()
		{
			_animator.SetTrigger(_openCase);
		}

		public void CloseOuterCase()
		{
			_animator.SetTrigger(_closeCase);
		}

		public void OpenInnerJournal()
		{
			_animator.SetTrigger(_openJournal);
		}

		public void CloseInnerJournal()
		{
			_animator.SetTrigger(_closeJournal);
		}

		public float PageFlip(bool left)
		{
			if (left)
			{
				// One of the two left-flip triggers is picked with even odds.
				if (Random.value < 0.5f)
				{
					_animator.SetTrigger(_pageFlipLeft1);
				}
				else
				{
					_animator.SetTrigger(_pageFlipLeft2);
				}

				// The returned duration is the length of the clip for page 1 turning left,
				// whichever trigger fired. First throws if no clip has that name.
				return _animator
					.runtimeAnimatorController
					.animationClips
					.First(i => i.name == "Journal Page 1 Turn Left")
					.length;
			}

			if (Random.value < 0.5f)
			{
				_animator.SetTrigger(_pageFlipRight1);
			}
			else
			{
				_animator.SetTrigger(_pageFlipRight2);
			}

			// This is likewise the page 1 right-turn clip length for both right triggers.
			return _animator
				.runtimeAnimatorController
				.animationClips
				.First(i => i.name == "Journal Page 1 Turn Right")
				.length;
		}

		public void CloseAll()
		{
			_animator.SetTrigger(_closeAll);
		}

		public void ResetAllTriggers()
		{
			// Each trigger this class sets is cleared here, so a trigger that was not consumed
			// cannot start a transition later.
			_animator.ResetTrigger(_closeCase);
			_animator.ResetTrigger(_openCase);

			_animator.ResetTrigger(_openJournal);
			_animator.ResetTrigger(_closeJournal);
			_animator.ResetTrigger(_pageFlipLeft1);
			_animator.ResetTrigger(_pageFlipLeft2);
			_animator.ResetTrigger(_pageFlipRight1);
			_animator.ResetTrigger(_pageFlipRight2);
			_animator.ResetTrigger(_closeAll);
		}
		
	}
}
