/*
 * A serialisable journal record of one butterfly's discovery order and documentation state.
 */
using Flutter.Enums;

namespace Flutter.Data {
[System.Serializable]
public class JournalButterflyData
{
	public ButterflyDocumentationState DocumentationState;
	public string JournalButterflyID;
	public string ImageID;
	public int DiscoveryPosition;

	/// <summary>
	/// The state defaults to Undiscovered, and ImageID stays null until it is set elsewhere.
	/// </summary>
	public JournalButterflyData(string ID, int discoveryPosition, ButterflyDocumentationState documentationState = ButterflyDocumentationState.Undiscovered)
	{
		DocumentationState = documentationState;
		DiscoveryPosition = discoveryPosition;
		JournalButterflyID = ID;
	}

	/// <summary>
	/// True only when both the Photographed and Inspected bits are set, so Photographed alone masks
	/// to Photographed and fails.
	/// </summary>
	public bool IsFullyDocumented => (DocumentationState & (ButterflyDocumentationState.Photographed | ButterflyDocumentationState.Inspected)) ==
	                              (ButterflyDocumentationState.Photographed | ButterflyDocumentationState.Inspected);
}
}
