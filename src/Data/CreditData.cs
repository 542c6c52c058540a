/*
 * A serialisable credits entry holding one role, the names under it, and its section.
 */
using System;

namespace Flutter.Data {
[Serializable]
public class CreditData
{
	public string Role;
	public string[] Names;
	public string Section;
}
}
