/*
 * Supplies menu rows for a list of genres, each row being a plain TextView built in code with a
 * fixed height, padding, text size and white text. The row whose genre name equals SelectedGenreId
 * gets a highlight background, and every other row is transparent. Positions map directly onto the
 * given list.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Shared.Models;
using Brirolin.Droid.Utilities;

namespace Brirolin.Droid.Adapters
{
    public class GenreAdapter : BaseAdapter<Genre>
    {
        #region Private Fields

        private readonly List<Genre> _items;
        private readonly Context _context;
        private readonly int _minHeight;
        private readonly int _padding;
        #endregion

        #region Public Accessors

        public string SelectedGenreId { get; set; }

        #endregion

        #region Construction
        
        public GenreAdapter(Context context, List<Genre> items)
            : base()
        {
            _items = items;
            _context = context;
            // The minimum height and padding are 48 dp and 4 dp converted to pixels. For example,
            // a density of 3.0 gives 144 and 12.
            _minHeight = (int)(context.Resources.DisplayMetrics.Density * 48f);
            _padding = (int)(context.Resources.DisplayMetrics.Density * 4f);
        }
        
        #endregion
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            TextView textView = convertView as TextView;
            // Styling is applied only when a new view is created. A recycled TextView keeps its
            // styling, and only its text and background are updated below.
            if (textView == null)
            {
                textView = new TextView(_context);
                AbsListView.LayoutParams param = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    _minHeight);
                textView.LayoutParameters = param;
                textView.Gravity = GravityFlags.CenterVertical | GravityFlags.Left;
                textView.SetPadding(_padding,0,0,0);
                textView.SetTextSize(ComplexUnitType.Sp, 20);
                textView.SetTextColor(ImageUtilites.GetColor(_context, Android.Resource.Color.White));
            }

            Genre current = this[position];
            textView.Text = current.name;
            
            // The selection is matched against the genre's name, so SelectedGenreId must hold a
            // name for the highlight to appear.
            if (current.name == SelectedGenreId)
            {
                textView.SetBackgroundColor(ImageUtilites.GetColor(_context, Resource.Color.highlight_menu));
            }
            else
            {

                // The background is set on every pass, so a recycled view does not keep a stale
                // highlight.
                textView.SetBackgroundColor(ImageUtilites.GetColor(_context, Android.Resource.Color.Transparent));
            }

            return textView;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override Genre this[int position]
        {
            get { return _items[position]; }
        }
    }
}
