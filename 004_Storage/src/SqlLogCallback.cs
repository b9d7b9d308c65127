namespace Storage
{
    /// <summary>
    /// Receives the text of each SQL statement just before it runs.
    /// </summary>
    public delegate void SqlLogCallback(string statement);
}
