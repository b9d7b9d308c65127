namespace Storage
{
    /// <summary>
    /// Row and Done break the run at 101 and 102, apart from the codes 0 to 13.
    /// </summary>
    public enum SqlResultCode { Ok = 0, Error = 1, Internal = 2, Permission = 3, Abort = 4, Busy = 5, Locked = 6, NoMemory = 7, ReadOnly = 8, Interrupt = 9, IoError = 10, Corrupt = 11, NotFound = 12, Full = 13, Row = 101, Done = 102 }
}
