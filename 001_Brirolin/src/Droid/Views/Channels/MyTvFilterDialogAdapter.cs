using Android.Views;
using Android.Widget;

namespace Brirolin.Droid.Views.Channels
{
    /// <summary>
    /// Rows of a MyTV filter choice, one plain TextView per value; the selected value is shown
    /// selected.
    /// </summary>
    public class MyTvFilterDialogAdapter<T> : BaseAdapter<T>
    {
        private readonly T[] _items;

        public T SelectedCategory { get; set; }

        public MyTvFilterDialogAdapter(T[] items, T selectedCategory)
        {
            _items = items;
            SelectedCategory = selectedCategory;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused only when it is a TextView; any other view is replaced with
            // a new one.
            var view = convertView as TextView ?? new TextView(parent.Context);
            var value = this[position];
            view.Text = value.ToString();
            // Static Equals compares values and allows nulls, so a null SelectedCategory only
            // marks a null item as selected.
            view.Selected = Equals(value, SelectedCategory);
            return view;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count => _items.Length;

        public override T this[int position] => _items[position];
    }
}
