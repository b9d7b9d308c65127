/*
 * Key-value record with label, description and notes; every field starts as an empty string, not
 * null.
 */
namespace App
{
    public class PropertyEntry
    {
        public string Key = "";
        public string Value = "";
        public string Label = "";
        public string Description = "";
        public string Notes = "";

        public PropertyEntry()
        {
        }
    }
}
