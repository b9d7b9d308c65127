namespace nornedex.Singletons
{
    /// <summary>
    /// Names of the category entries in a form's working document: the elements and attributes
    /// that ViewHelpers.SyncSpanNodes reads from the category and dialog nodes and writes back as
    /// one entry per dialog under the data control node.
    /// </summary>
    public static class ConstantsSingleton
    {
        public const string DATA_CONTROL_XPATH = "/Data/Control";
        public const string DATA_CATEGORIES_XPATH = DATA_CONTROL_XPATH + "/" + CATEGORIES;
        public const string CATEGORIES = "Categories";
        public const string CATEGORY = "Category";
        public const string CATEGORY_DIALOG = "CategoryDialog";
        public const string CATEGORY_DIALOGS_ID = "CategoryDialogsID";
        public const string CATEGORY_DIALOG_WEIGHT = "CategoryDialogWeight";
        public const string CATEGORY_ID = "CategoryID";
        public const string DIALOG_NAME = "DialogName";
        public const string DIALOG_ID = "DialogID";
        public const string PAGE_ID = "PageID";
        public const string WEIGHT = "Weight";
        public const string ID = "ID";
        public const string NAME = "Name";
    }
}
