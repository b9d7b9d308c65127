namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// The outcome this record's processing as a sub-document ended with; null until the
        /// sub-document flow reports one. Its completion code decides whether the work order may
        /// take another sub-document.
        /// </summary>
        public SubDocumentOutcome m_subDocProcessingOutcome;

        /// <summary>
        /// The state that processing left the document in; null when it left none (the chain
        /// was quit).
        /// </summary>
        public Result2 DocState;
    }
}
