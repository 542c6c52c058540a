/*
 * A serialisable record of a friendship level and whether the babies were petted.
 */
using System;

namespace Flutter.Data {
[Serializable]
public class CapybaraData
{
	public int FriendshipLevel;
	public bool HasPettedBabies;
}
}
