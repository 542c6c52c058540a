using Flutter.Interaction;
using Flutter.Managers;
using UnityEngine;
using Zenject;

namespace Flutter.Objects.Custom
{
	/// <summary>
	/// Cuts the orange into halves with a knife
	/// </summary>
	public class OrangeSlicer : DropTarget
	{
		private ReturnableObject _returner;
		private DragableObject _dragger;
		private HalfOrange.Factory _halfOrangeFactory;

		protected override void Start()
		{
			base.Start();
			_returner = GetComponent<ReturnableObject>();
			_dragger = GetComponent<DragableObject>();
		}

		[Inject]
		public void Initialise(AnalyticsManager analyticsManager, GlobalSettings settings, HalfOrange.Factory halfOrangeFactory)
		{
			// Calls the base overload so the base's own dependencies are still set.
			Initialise(analyticsManager, settings);
			_halfOrangeFactory = halfOrangeFactory;
		}

		public override bool OnTargetDragOver(DragableObject dragObject)
		{
			if (base.OnTargetDragOver(dragObject))
			{
				// An orange that hasn't been detached yet, for example one still on the tree,
				// isn't cut.
				if (_dragger != null && _dragger.IsCurrentlyDetached == false)
				{
					Debug.Log("Attempt to cut on the tree");
					return false;
				}
				CutOrange(dragObject);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overrides the default OnDrop action to avoid problems
		/// </summary>
		/// <param name="dragObject">DragableObject that was dropped on this object</param>
		public override bool OnTargetDrop(Vector3 targetPosition, DragableObject dragObject)
		{
			// Always returns false, so the knife is never attached here; cutting happens on
			// drag-over.
			return false;
		}

		/// <summary>
		/// Instantiate two half orange objects and remove the original and the knife
		/// </summary>
		private void CutOrange(DragableObject knife)
		{
			//Instantiate the Orange halves
			var position = transform.position;

			var halfOrange = _halfOrangeFactory.Create();
			halfOrange.transform.SetPositionAndRotation(position, Quaternion.identity);

			var halfOrange2 = _halfOrangeFactory.Create();
			// The second half is turned 180 degrees about X so the two halves face opposite ways.
			halfOrange2.transform.SetPositionAndRotation(position, Quaternion.Euler(180, 0, 0));
			
			// A returnable orange is sent back instead of destroyed, so it can be cut again.
			if (_returner != null)
			{
				_returner.ForceReturnImmediate();
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}
}
