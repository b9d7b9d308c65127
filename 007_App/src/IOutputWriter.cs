namespace App
{
    /// <summary>
    /// Receives the parts of a rendered template: plain text items and groups of calculations.
    /// </summary>
    public interface IOutputWriter
    {
        void AddItem(string text);

        void NewItemGroup();

        void NewCalculation();

        void SetGroupName(string name);

        void EmbedStaticCalculations();
    }
}
