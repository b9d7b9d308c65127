namespace App
{
    public partial class FormXmlProcessor : IPageProvider
    {
        /// <summary>
        /// The outcome this record's processing as a sub-document ended with; null until the
        /// sub-document flow (ActivationFlow.HandleOutcome) reports one. Its completion code decides
        /// whether the work order may take another sub-document.
        /// </summary>
        public SubDocumentOutcome m_subDocProcessingOutcome;

        /// <summary>
        /// The outcome that processing left the document with; null when the screen handed back
        /// no value (the chain was quit).
        /// </summary>
        public Result2 DocState;
    }
}
