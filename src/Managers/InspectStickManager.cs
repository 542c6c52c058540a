/*
 * Runs the inspect-stick tool. It tracks one registered butterfly and whether that butterfly is
 * attached. Showing or hiding the stick drops any inspection and registration and resets the
 * tooltips. RegisterButterfly plays summon or dismiss sounds on a change, records a journal entry
 * for an attached butterfly and swaps the tooltip text. Click and swipe input releases an attached
 * butterfly through ButterflyManager and reports whether the input was used.
 */
using Flutter.Characters.Butterfly;
using Flutter.Data;
using Flutter.Enums;
using Flutter.Objects;
using Flutter.UI;
using UnityEngine;
using Zenject;

namespace Flutter.Managers
{
	public class InspectStickManager : ManagerBase
	{
		private InspectStickObject _inspectStickObject;
		private bool _isButterflyAttached;
		private JournalManager _journalManager;
		private AudioManager _audioManager;
		private ButterflyManager _butterflyManager;
		private bool _isVisible;

		public ButterflyController CurrentButterfly { get; private set; }
		/// <summary>
		/// A butterfly that is registered but not attached does not count as being inspected.
		/// </summary>
		public bool IsInspectingButterfly => _isButterflyAttached && CurrentButterfly != null;

		[Inject]
		public void Initialise(InspectStickObject inspectStick, PointerUIController pointerUIController, 
								GvrArmModel armModel, PlayerRoot player, GlobalSettings settings, JournalManager journalManager, ButterflyManager butterflyManager,
								AudioManager audioManager)
		{
			InitialiseBase(UITool.InspectStick, player, settings, armModel);
			
			_inspectStickObject = inspectStick;
			// The stick stays hidden until OnVisibilityChanged(true).
			_inspectStickObject.gameObject.SetActive(false);
			
			_journalManager = journalManager;
			_butterflyManager = butterflyManager;
			_audioManager = audioManager;
		}

		public Transform InspectionTransform => _inspectStickObject.InspectionPoint;

		public override void UpdatePositionAndRotation(Vector3 playerPosition, Vector3 controllerPosition, Quaternion playerRotation, Quaternion controllerRotation)
		{
			_inspectStickObject.HandleUpdatePositionAndRotation(playerPosition, controllerPosition, playerRotation, controllerRotation);
		}

		public override void OnVisibilityChanged(bool isVisible)
		{
			_isVisible = isVisible;
			
			if (!isVisible)
			{
				// CurrentButterfly is cleared here before RegisterButterfly(null) runs below, so
				// hiding the stick plays no dismiss sound.
				if (CurrentButterfly != null)
				{
					CurrentButterfly.AI.SetInspectionMode(false);
					CurrentButterfly = null;
				}
			}
			else
			{
				SetTooltips(false);
			}
			
			_inspectStickObject.gameObject.SetActive(isVisible);
			
			// When shown with a butterfly attached, this release also resets the tooltips to the
			// unattached text. When hidden, it always runs, even with nothing attached.
			if (_isButterflyAttached || !isVisible)
			{
				_butterflyManager.ReleaseButterfly();
				RegisterButterfly(null, false);
			}
		}

		private void SetTooltips(bool isAttached)
		{
			if (isAttached)
			{
				_toolManager.SetTooltip(GvrTooltip.Location.TouchPadInside, "Dismiss Butterfly");
				_toolManager.SetTooltip(GvrTooltip.Location.TouchPadOutside, string.Empty);
				_toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Put Away");
				_toolManager.SetTooltip(GvrTooltip.Location.AppButtonOutside, string.Empty);
			}
			else
			{
				_toolManager.SetTooltip(GvrTooltip.Location.TouchPadInside, "Summon Butterfly");
				_toolManager.SetTooltip(GvrTooltip.Location.TouchPadOutside, string.Empty);
				_toolManager.SetTooltip(GvrTooltip.Location.AppButtonInside, "Put Away");
				_toolManager.SetTooltip(GvrTooltip.Location.AppButtonOutside, string.Empty);
			}
		}

		public bool InspectButterfly(ButterflyController controller)
		{
			// While the stick is hidden, false is returned without asking ButterflyManager.
			if (_isVisible)
			{
				return _butterflyManager.InspectButterfly(controller, UITool.InspectStick);
			}
			else
			{
				return false;
			}
		}

		public void RegisterButterfly(ButterflyController butterfly, bool isAttached = false)
		{
			Debug.LogFormat("Stick.RegisterButterfly {0}", (butterfly != null) ? butterfly.name : "NULL");
			
			// Sounds play only on a change. Null after a butterfly plays the dismiss sound, a
			// different butterfly plays the summon sound, and re-registering the same one plays
			// nothing.
			if (butterfly == null)
			{
				if (CurrentButterfly != null)
				{
					_audioManager.PlayOneShot("event:/SFX/World Sounds/PerchDismissing");
				}
			}
			else if (butterfly != CurrentButterfly)
			{
				_audioManager.PlayOneShot("event:/SFX/World Sounds/PerchSummoning");
			}
			
			CurrentButterfly = butterfly;

			_isButterflyAttached = isAttached;
			
			// The journal entry records the butterfly's position at the moment of attaching.
			if (butterfly != null && isAttached)
			{
				_journalManager.AddButterflyInspectData(butterfly.ButterflyData, butterfly.transform.position);
			}
			
			SetTooltips(isAttached);
		}

		private bool ReleaseButterfly()
		{
			// Nothing happens when no butterfly is attached, and false is returned so the input
			// counts as unhandled. The fields here are left as they are.
			if (_isButterflyAttached)
			{
				_butterflyManager.ReleaseButterfly();

				Debug.Log("Butterfly release");
				return true;
			}

			return false;
		}

		public override bool OnClick()
		{
			return ReleaseButterfly();
		}

		public override bool OnHorizontalSwipe(bool swipeLeft)
		{
			return ReleaseButterfly();
		}

		public override bool OnVerticalSwipe(bool swipeUp)
		{
			return ReleaseButterfly();
		}

		/// <summary>
		/// Only the object is deactivated. _isVisible and the butterfly state stay unchanged.
		/// </summary>
		public void HideStick()
		{
			_inspectStickObject.gameObject.SetActive(false);
		}
	}
}
