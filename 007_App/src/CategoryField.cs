using System.Collections.ObjectModel;

namespace App
{
    /// <summary>
    /// A field of a category: its id, its value and the units the value is given in.
    /// </summary>
    public class CategoryField
    {
        public CategoryField(int id, int value, string units)
        {
            Id = id;
            Value = value;
            Units = units;
        }

        public int Id { get; private set; }

        public int Value { get; private set; }

        public string Units { get; private set; }
    }

    public class CategoryFieldSet : Collection<CategoryField>
    {
    }
}
