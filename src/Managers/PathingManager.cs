/*
 * Keeps the active PathingQuad children found at Awake, answers walkability queries and toggles
 * the targetable and blocked flags by map location.
 */
using UnityEngine;
using Flutter.Objects;
using System.Collections.Generic;
using System.Linq;
using Flutter.Enums;

namespace Flutter.Managers
{
	public class PathingManager : MonoBehaviour 
	{
		private List<PathingQuad> _pathingQuads = new List<PathingQuad>();

		void Awake ()
		{
			// Passing false skips inactive children, so quads that are disabled at Awake are never
			// tracked.
			transform.GetComponentsInChildren<PathingQuad> (false, _pathingQuads);
		}
		public PathingQuad GetPathingQuad(MapLocations location)
		{
			// There potentially could be multiple paths to a location, but we only support one for now
			return _pathingQuads.FirstOrDefault(i => i.MapLocation == location);
		}
		public bool IsPathWalkable(MapLocations location)
		{
			var path = GetPathingQuad(location);

			// A location is walkable only when a quad exists, is targetable and is not blocked.
			return path != null && path.IsTargetable && !path.IsBlocked;
		}
		public void SetPathEnabled(MapLocations location, bool isEnabled)
		{
			var path = GetPathingQuad(location);

			// Locations with no quad are ignored without error.
			if (path != null)
			{
				path.IsTargetable = isEnabled;
			}
		}
		public void SetPathBlocked(MapLocations location, bool isBlocked)
		{
			var path = GetPathingQuad(location);

			if (path != null)
			{
				path.IsBlocked = isBlocked;
			}
		}
		public void SetAllPathBlocked(bool isBlocked)
		{
			foreach (var path in _pathingQuads)
			{
				path.IsBlocked = isBlocked;
			}
		}
	}
}
