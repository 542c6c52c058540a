using Flutter.Enums;
using UnityEngine;

namespace Flutter.AI
{
	/// <summary>
	/// A place the capybaras can walk or warp to (a child of CapybaraRoot's "PointsOfInterest").
	/// </summary>
	public class PointOfInterestLocation : MonoBehaviour
	{
		/// <summary>
		/// Public fields so Unity serializes them and each placed location can set its own values.
		/// </summary>
		public PointsOfInterest InterestDetail;
		public MapLocations MapLocation;
		[Tooltip ("Whether the capybara may pick this place when it wanders at random")]
		public bool AllowRandom;
	}
}
