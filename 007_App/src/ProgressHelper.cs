namespace App
{
    /// <summary>
    /// Clears the progress mark of the activity that is building a long layout once the layout is
    /// done.
    /// </summary>
    public static class ProgressHelper
    {
        private static LocationActivity owner;

        public static void SetOwner(LocationActivity activity)
        {
            owner = activity;
        }

        public static void Finish()
        {
            if (owner != null)
            {
                owner.ShowProgress = false;
            }
        }
    }
}
