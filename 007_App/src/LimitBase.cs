namespace App
{
    /// <summary>
    /// A column of a list: the data column it shows and the width it takes.
    /// </summary>
    public class LimitBase
    {
        protected string mEleType;

        public int Width { get; set; }

        public string DataColumn
        {
            get
            {
                return mEleType;
            }
        }
    }
}
