/*
 * A serialisable hint with an ID, a tutorial controller type, header and main text, and a journal
 * flag.
 */
using Flutter.Enums;

namespace Flutter.Data {
[System.Serializable]
public class HintTextData
{
	public string ID;
	public TutorialControllerType TutorialController;
	public string HeaderText;
	public string MainText;
	public bool IsJournalHint;
}	
}
