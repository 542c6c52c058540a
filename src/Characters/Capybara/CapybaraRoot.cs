/*
 * Gathers the PointOfInterestLocation components on the direct children of a child named
 * PointsOfInterest and answers lookups over them: by interest detail, at random within one or more
 * map locations, at random from the subset that allows random use, or nearest to a position. It
 * also finds the adult and the two baby CapybaraControllers by child name. Initialise, which
 * Zenject calls through [Inject], fills all of this and has to run before any lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Flutter.AI;
using Flutter.Enums;
using Flutter.Extensions;
using UnityEngine;
using Zenject;


namespace Flutter.Characters.Capybara
{
	public class CapybaraRoot : MonoBehaviour
	{
		public CapybaraController Capybara {
			get;
			private set;
		}

		public Transform CapybaraBabies {
			get;
			private set;
		}

		public CapybaraController Baby1 {
			get;
			private set;
		}

		public CapybaraController Baby2 {
			get;
			private set;
		}

		[Inject]
		private void Initialise ()
		{
			var interestRoot = transform.SearchForNamedChild ("PointsOfInterest");
			if (interestRoot != null) {
				for (int i = 0; i < interestRoot.childCount; i++) {
					var poiObj = interestRoot.GetChild (i).GetComponent<PointOfInterestLocation> ();
					if (poiObj != null) {
						_pointsOfInterest.Add (poiObj);
					}
				}
			}
			// The random subset is filtered once here, so points added to the main list later
			// never become random candidates.
			_randomLocations = _pointsOfInterest.Where (i => i.AllowRandom).ToList ();

			Capybara = transform.SearchForNamedChild<CapybaraController> ("CapybaraController");
			CapybaraBabies = transform.SearchForNamedChild ("CapybaraBabies");
			Baby1 = CapybaraBabies.SearchForNamedChild<CapybaraController> ("CapybaraBaby1");
			Baby2 = CapybaraBabies.SearchForNamedChild<CapybaraController> ("CapybaraBaby2");
		}

		public PointOfInterestLocation GetPointOfInterestLocation (PointsOfInterest pointDetail)
		{
			// Returns the first match in child order, or null when no point has that detail.
			var foundInterest = _pointsOfInterest.FirstOrDefault (i => i.InterestDetail == pointDetail);
			return foundInterest;
		}

		public PointOfInterestLocation GetPointOfInterestLocation (MapLocations mapLocation)
		{
			var foundInterests = _pointsOfInterest.Where (i => i.MapLocation == mapLocation);
			if (!foundInterests.Any ()) {
				Debug.LogFormat ("NOTE: Unable to find PointOfInterest at MapLocation:{0} - Returning NULL", mapLocation);
				return null;
			}

			var randCount = foundInterests.Count ();
			// Random.Range with int arguments excludes the upper bound, so with three matches Skip
			// gets 0, 1 or 2 and First always finds an item.
			var foundInterest = foundInterests.Skip (Random.Range (0, randCount)).First ();
			return foundInterest;
		}

		public PointOfInterestLocation GetPointOfInterestLocation (params MapLocations[] mapLocations)
		{
			var foundInterests = _pointsOfInterest.Where (i => mapLocations.Contains (i.MapLocation));
			if (!foundInterests.Any ()) {
				Debug.LogFormat ("NOTE: Unable to find PointOfInterest at MapLocations:(ARRAY) - Returning NULL");
				return null;
			}

			var randCount = foundInterests.Count ();
			var foundInterest = foundInterests.Skip (Random.Range (0, randCount)).First ();
			return foundInterest;
		}

		public PointOfInterestLocation GetRandomPointOfInterestLocation ()
		{
			var foundInterest = _randomLocations.RandomItem ();
			return foundInterest;
		}

		public PointOfInterestLocation GetNearestPointOfInterest (Vector3 position)
		{
			// Squared distance keeps the same order as true distance without a square root; First
			// throws InvalidOperationException when no points were collected.
			var item = _pointsOfInterest.OrderBy (i => (i.transform.position - position).sqrMagnitude).First ();
			return item;
		}

		// private members

		private IList<PointOfInterestLocation> _randomLocations;
		private IList<PointOfInterestLocation> _pointsOfInterest = new List<PointOfInterestLocation> ();

	}
}
