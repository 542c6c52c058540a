/*
 * Serialisable metadata for one saved photo: its IDs, its number, its file path and its pixel
 * size.
 */
using UnityEngine;

namespace Flutter.Data {
[System.Serializable]
public class ImageData
{
	public string PhotoID;
	public int PhotoNum;
	public string FullID;
	public string FileLocation;
	public int Width;
	public int Height;
}
}
