using System;

namespace Flutter.Enums
{
    /// <summary>
    /// What has been done on a diary entry. The words of a page are entered on its first page and the
    /// instructions on its second, so those names carry the same values.
    /// </summary>
    [Flags]
    public enum DiaryEntryState
    {
        /// <summary>
        /// Zero sets no flag, so HasFlag(Invalid) is always true; test it with == instead.
        /// </summary>
        Invalid = 0,
        FirstPageDiscovered = 1 << 0,
        SecondPageDiscovered = 1 << 1,
        FirstPageEntered = 1 << 2,
        WordsEntered = FirstPageEntered,
        SecondPageEntered = 1 << 3,
        InstructionsEntered = SecondPageEntered,
        PhotoEntered = 1 << 4
    }
}
