/*
 * Holds one item's id, title, label, description and path, all fixed at construction and exposed
 * only through read-only properties.
 */
namespace App
{
    public class ItemRecord
    {
        private int itemId = -1;
        private string title = "";
        private string label = "";
        private string path = "";
        private string description = "";
        /// <summary>
        /// Description comes before path here, unlike the field order, so callers must pass
        /// arguments in that sequence or the two values are swapped.
        /// </summary>
        public ItemRecord(int itemId, string title, string label, string description, string path)
        {
            this.itemId = itemId;
            this.title = title;
            this.label = label;
            this.path = path;
            this.description = description;
        }

        public int ItemId { get { return itemId; } }

        public string Title { get { return title; } }

        public string Label { get { return label; } }

        public string Path { get { return path; } }

        public string Description { get { return description; } }
    }
}
