using System.Collections.ObjectModel;

namespace App
{
    /// <summary>
    /// One category of a form's settings page, with the fields shown under it.
    /// </summary>
    public class Category
    {
        public Category(int id, string title, object description)
        {
            Id = id;
            Title = title;
            Description = description;
        }

        public int Id { get; private set; }

        public string Title { get; private set; }

        public object Description { get; private set; }

        public CategoryFieldSet Fields { get; set; }
    }

    public class CategoryList : Collection<Category>
    {
    }
}
