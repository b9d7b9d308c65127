namespace App
{
    /// <summary>
    /// A form element that takes values and colour rows and passes them on through its data
    /// transfers.
    /// </summary>
    public interface FormElement
    {
        void FixInitialColour(string[] headerValues, int columnCount);

        void AddColourToPreivousr(string[] rowValues, int columnCount, int row);

        void FinaliseColourChange();

        void ProcessValueChange(string value);

        void PerformAllDataTransfers();
    }
}
