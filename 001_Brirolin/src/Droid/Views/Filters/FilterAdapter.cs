/*
 * RecyclerView adapter that flattens filter sections into one list of section headers, each
 * followed by its items, and binds each row as a header or a radio row. A tap on an item's radio
 * goes through the base debounce to OnClick. OnClick makes that item the only selected one in its
 * section, redraws, and raises ItemSelected with the section and the item. Reset replaces the
 * whole data set; OnClick looks sections up in the array Reset stored.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brirolin.Droid.Views.Filters
{
    public class FilterAdapter : BaseAdapter
    {
        const int ViewTypeSection = 0;
        const int ViewTypeItem = 1;

        /// <summary>
        /// Flattened rows: for example, sections A[a1, a2] and B[b1] become [A, a1, a2, B, b1], so
        /// ItemCount is 5 and positions 1, 2 and 4 are items.
        /// </summary>
        List<object> _all = new List<object>();

        public override int ItemCount => _all.Count;

        /// <summary>
        /// Starts as an empty array; Reset replaces it with whatever array is passed in.
        /// </summary>
        FilterSectionModel[] _sections = Array.Empty<FilterSectionModel>();

        public event EventHandler<(FilterSectionModel section, FilterItemModel item)> ItemSelected;

        public void Reset(FilterSectionModel[] sections)
        {
            _sections = sections;

            _all.Clear();
            if (sections != null)
            {
                foreach (var section in sections)
                {
                    _all.Add(section);
                    // Each header is followed directly by its own items, in the section's item
                    // order.
                    _all.AddRange(section.Items);
                }
            }

            NotifyDataSetChanged();
        }

        public override int GetItemViewType(int position)
        {
            var thing = _all[position];
            // Any row that is not a FilterItemModel is treated as a section header.
            var item = thing as FilterItemModel;
            if (item != null)
            {
                return FilterAdapter.ViewTypeItem;
            }
            else 
            {
                return FilterAdapter.ViewTypeSection;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == FilterAdapter.ViewTypeItem)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_filter_item, parent, false);
                // OnClickWithDebounce is the click handler, so radio taps pass through the
                // one-second debounce before reaching OnClick.
                return new FilterItemViewHolder(view, OnClickWithDebounce);
            }
            else
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_filter_section, parent, false);
                return new FilterSectionViewHolder(view);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var typeId = holder.ItemViewType;

            if (typeId == FilterAdapter.ViewTypeItem)
            {
                BindFilterItemViewHolder(holder, position);
            }
            else
            {
                BindFilterSectionViewHolder(holder, position);
            }
        }

        private void BindFilterItemViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (FilterItemViewHolder)holder;
            var item = (FilterItemModel)_all[position];
            viewHolder.Radio.Text = item.Title;
            viewHolder.SetSelected(item.IsSelected);
        }

        private void BindFilterSectionViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (FilterSectionViewHolder)holder;
            var section = (FilterSectionModel)_all[position];
            viewHolder.Title.Text = section.Title;
        }

        protected override void OnClick(int position)
        {
            var selectedItem = (FilterItemModel)_all[position];

            // With a single section, every item belongs to it; otherwise the section is the first
            // whose Items contains the clicked item.
            var section = _sections.Length == 1
                ? _sections[0]
                : _sections.FirstOrDefault(s => s.Items.Contains(selectedItem));

            foreach (var item in section.Items)
            {
                // Exactly the clicked item becomes selected and its siblings are cleared, giving
                // single choice within a section. Other sections keep their selection.
                item.IsSelected = item == selectedItem;
            }

            // Rebinding calls SetSelected on the visible radios, which updates their checks
            // without firing the change listener.
            NotifyDataSetChanged();

            ItemSelected?.Invoke(this, (section, selectedItem));
        }

        public class FilterItemViewHolder : RecyclerView.ViewHolder
        {
            public RadioButton Radio { get; private set; }

            public Action<int> OnSelected { get; private set; }

            public FilterItemViewHolder(View itemView, Action<int> onSelected) : base(itemView)
            {
                OnSelected = onSelected;
                Radio = itemView.FindViewById<RadioButton>(Resource.Id.dropdown_menu_value);
            }

            public void SetSelected(bool selected)
            {
                // Detaching the listener while setting Checked keeps programmatic binds from being
                // reported as taps.
                Radio.CheckedChange -= Radio_CheckChanged;
                Radio.Checked = selected;
                Radio.CheckedChange += Radio_CheckChanged;
            }

            void Radio_CheckChanged(object sender, CompoundButton.CheckedChangeEventArgs e)
            {
                // AdapterPosition is read when the event fires, so a recycled holder reports the
                // row it is bound to now.
                OnSelected?.Invoke(base.AdapterPosition);
            }
        }

        public class FilterSectionViewHolder : RecyclerView.ViewHolder
        {
            public TextView Title { get; private set; }

            public FilterSectionViewHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.filter_section_title);
            }
        }
    }
}
