namespace Storage
{
    /// <summary>
    /// Row and Done break the run at 101 and 102, apart from the codes 0 to 13; the states a form's
    /// session and a page are left in (All, Cancelled, Focused, Released, ...) follow 13, and Mode9 is
    /// code 9.
    /// </summary>
    public enum DisplayMode2 { Ok = 0, Error = 1, Internal = 2, Permission = 3, Abort = 4, Busy = 5, Locked = 6, NoMemory = 7, ReadOnly = 8, Interrupt = 9, IoError = 10, Corrupt = 11, NotFound = 12, Full = 13, Row = 101, Done = 102, All = 14, Cancelled = 15, Focused = 16, Mode9 = 9, Released = 17, Discarded = 18, Failed = 19, Interrupted = 20, Saved = 21, Completed = 22 }
}
