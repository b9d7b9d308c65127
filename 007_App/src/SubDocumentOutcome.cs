namespace App
{
    /// <summary>
    /// How the processing of a sub-document ended, as the work-order flow reads it.
    /// </summary>
    public class SubDocumentOutcome
    {
        /// <summary>
        /// The completion code the sub-document was closed with (the return code of its screen's
        /// outcome); -1 for none.
        /// </summary>
        public int CompletionCode = -1;
    }
}
