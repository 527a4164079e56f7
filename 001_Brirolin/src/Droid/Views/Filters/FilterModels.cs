/*
 * Data types for filter sections and their items. They are serialised to JSON when passed through
 * intents and fragment arguments.
 */
namespace Brirolin.Droid.Views.Filters
{
    public class FilterSectionModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public FilterItemModel[] Items { get; set; }
    }

    public class FilterItemModel
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public bool IsSelected { get; set; }
    }
}
