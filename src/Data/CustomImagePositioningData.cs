/*
 * A serialisable image placement, keyed by journal ID.
 */
using UnityEngine;

namespace Flutter.Data {
[System.Serializable]
public class CustomImagePositioningData
{
	public string JournalID;
	public float XCoordinate;
	public float YCoordinate;
	public float XDimension;
	public float YDimension;

	/// <summary>
	/// Builds a new Rect on each read, with the coordinates as its position and the dimensions as
	/// its size.
	/// </summary>
	public Rect DimensionData => new Rect(XCoordinate, YCoordinate, XDimension, YDimension);
}
}
