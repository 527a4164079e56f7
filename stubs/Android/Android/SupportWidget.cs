// Stand-in for the support library's widgets (V4.View pager, V7.Widget RecyclerView/SearchView,
// Design TabLayout/Snackbar, Transitions, ConstraintLayout, CustomTabs, interpolators): pagers
// create the current page and those within OffscreenPageLimit of it and drop the others, recycler
// views run their layout manager's layout pass (a linear one lays out every position); scrolling,
// transitions and animations do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidStandIn;

namespace Android.Views.Animations
{
    public interface IInterpolator : ITimeInterpolator
    {
    }
}

namespace Android.Support.Annotation
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class RequiresApiAttribute : Attribute
    {
        public int Api { get; set; }
    }
}

namespace Android.Support.V4.Media.Session
{
    public class MediaSessionCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public static class DrawableCompat
    {
        /// <summary>
        /// The tint is ignored in this stub, unlike the support library, which applies it to the
        /// drawable.
        /// </summary>
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint)
        {
        }
    }
}

namespace Android.Support.V4.Widget
{
    using View = Android.Views.View;

    public class ContentLoadingProgressBar : ProgressBar
    {
        public ContentLoadingProgressBar(Context context) : base(context)
        {
        }

        public ContentLoadingProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Android.Support.V4.View.Animation
{
    public abstract class LookupTableInterpolator : Java.Lang.Object, IInterpolator
    {
    }

    public class FastOutLinearInInterpolator : LookupTableInterpolator
    {
    }

    public class FastOutSlowInInterpolator : LookupTableInterpolator
    {
    }

    public class LinearOutSlowInInterpolator : LookupTableInterpolator
    {
    }
}

namespace Android.Support.V4.View
{
    using View = Android.Views.View;

    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;
        internal ViewPager Pager;

        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("InstantiateItem");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual bool IsViewFromObject(View view, Java.Lang.Object @object) => view == @object;
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public void NotifyDataSetChanged() => Pager?.DataSetChanged();

        /// <summary>The view of a page object (a fragment's view, or the view itself).</summary>
        internal virtual View ViewOf(Java.Lang.Object page) => page as View;
    }

    public class ViewPager : ViewGroup
    {
        readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        PagerAdapter _adapter;
        int _current;
        bool _queued;

        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal event Action Changed;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    foreach (var page in _pages)
                    {
                        _adapter.DestroyItem(this, page.Key, page.Value);
                    }
                    _adapter.Pager = null;
                }
                _pages.Clear();
                _adapter = value;
                _current = 0;
                if (value != null)
                {
                    value.Pager = this;
                }
                QueuePopulate();
                Changed?.Invoke();
            }
        }

        public int CurrentItem
        {
            get => _current;
            set => SetCurrentItem(value, true);
        }

        /// <summary>
        /// smoothScroll is ignored in this stub and no scroll animation runs, unlike the support
        /// library, which animates the move when it is true.
        /// </summary>
        public virtual void SetCurrentItem(int item, bool smoothScroll)
        {
            var count = _adapter?.Count ?? 0;
            item = Math.Max(0, Math.Min(item, count - 1));
            if (count == 0 || item == _current)
            {
                return;
            }
            _current = item;
            QueuePopulate();
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0, 0));
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>
        /// Does nothing in this stub, unlike the support library, which calls the transformer for
        /// each page as the pager scrolls.
        /// </summary>
        public void SetPageTransformer(bool reverseDrawingOrder, IPageTransformer transformer)
        {
        }

        /// <summary>
        /// Returns false in this stub, so swipes never reach the pager, unlike the support library,
        /// which intercepts horizontal drags.
        /// </summary>
        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>The view of the page on show.</summary>
        internal View CurrentPageView => _adapter != null && _pages.TryGetValue(_current, out var page) ? _adapter.ViewOf(page) : null;

        internal void DataSetChanged()
        {
            DestroyPages(page => _adapter.GetItemPosition(page.Value) == PagerAdapter.PositionNone || page.Key >= _adapter.Count);
            QueuePopulate();
            Changed?.Invoke();
        }

        void QueuePopulate()
        {
            if (_queued)
            {
                return;
            }
            _queued = true;
            Platform.Post(() =>
            {
                _queued = false;
                if (_adapter == null || _adapter.Count == 0)
                {
                    return;
                }
                _current = Math.Min(_current, _adapter.Count - 1);
                for (var i = Math.Max(0, _current - OffscreenPageLimit); i <= Math.Min(_adapter.Count - 1, _current + OffscreenPageLimit); i++)
                {
                    if (!_pages.ContainsKey(i))
                    {
                        _pages[i] = _adapter.InstantiateItem(this, i);
                    }
                }
                DestroyPages(page => Math.Abs(page.Key - _current) > OffscreenPageLimit);
            });
        }

        void DestroyPages(Func<KeyValuePair<int, Java.Lang.Object>, bool> drop)
        {
            foreach (var page in _pages.Where(drop).ToList())
            {
                _adapter.DestroyItem(this, page.Key, page.Value);
                _pages.Remove(page.Key);
            }
        }

        public interface IPageTransformer : IJavaObject
        {
            void TransformPage(View page, float position);
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position;
                PositionOffset = positionOffset;
                PositionOffsetPixels = positionOffsetPixels;
            }

            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }
}

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager _manager;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment == null)
            {
                fragment = GetItem(position);
                _manager.BeginTransaction().Add(container.Id, fragment, tag).CommitNow();
            }
            return fragment;
        }

        /// <summary>
        /// The fragment is removed, not detached, in this stub, so InstantiateItem later makes a
        /// new one; the support library detaches it and reattaches the same instance found by tag.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            _manager.BeginTransaction().Remove((Fragment)@object).CommitNow();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
        internal override View ViewOf(Java.Lang.Object page) => ((Fragment)page).View;
    }

    public abstract class FragmentStatePagerAdapter : PagerAdapter
    {
        readonly FragmentManager _manager;

        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
            _manager = fm;
        }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            _manager.BeginTransaction().Add(container.Id, fragment).CommitNow();
            return fragment;
        }

        /// <summary>
        /// No state is saved for the removed fragment in this stub, unlike the support library,
        /// which saves it and restores it into the fragment made again for that position.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            _manager.BeginTransaction().Remove((Fragment)@object).CommitNow();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
        internal override View ViewOf(Java.Lang.Object page) => ((Fragment)page).View;
    }
}

namespace Android.Support.Design.Widget
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        internal string Text;

        /// <summary>
        /// Prints the text in this stub instead of showing a bar at the bottom of the screen as the
        /// support library does.
        /// </summary>
        public void Show() => Platform.Print("SNACKBAR: " + Text);
    }

    public sealed class Snackbar : BaseTransientBottomBar
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;

        /// <summary>
        /// The duration is ignored in this stub, unlike the support library, which uses it to time
        /// how long the bar stays shown.
        /// </summary>
        public static Snackbar Make(View view, int resId, int duration) => new Snackbar { Text = view.Context.GetString(resId) };
        public static Snackbar Make(View view, string text, int duration) => new Snackbar { Text = text };
    }

    /// <summary>Tabs shown as tappable text views; follows and drives its view pager.</summary>
    public class TabLayout : HorizontalScrollView
    {
        readonly List<Tab> _tabs = new List<Tab>();
        ViewPager _pager;
        int _selected = -1;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public int TabCount => _tabs.Count;
        public int SelectedTabPosition => _selected;

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        public void SetupWithViewPager(ViewPager viewPager)
        {
            _pager = viewPager;
            viewPager.Changed += () => Platform.Post(Populate);
            viewPager.PageSelected += (s, e) => Select(e.Position);
            Populate();
        }

        void Populate()
        {
            RemoveAllViews();
            _tabs.Clear();
            _selected = -1;
            var adapter = _pager?.Adapter;
            if (adapter == null)
            {
                return;
            }
            for (var i = 0; i < adapter.Count; i++)
            {
                var position = i;
                var tab = new Tab(this, position, new TextView(Context));
                tab.View.Click += (s, e) => Select(position);
                tab.SetText(adapter.GetPageTitleFormatted(i));
                _tabs.Add(tab);
                AddView(tab.View);
            }
            Select(_pager.CurrentItem);
        }

        internal void Select(int position)
        {
            if (position == _selected || position < 0 || position >= _tabs.Count)
            {
                return;
            }
            _selected = position;
            for (var i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].View.Selected = i == position;
            }
            TabSelected?.Invoke(this, new TabSelectedEventArgs(_tabs[position]));
            if (_pager != null && _pager.CurrentItem != position)
            {
                _pager.CurrentItem = position;
            }
        }

        public sealed class Tab : Java.Lang.Object
        {
            readonly TabLayout _parent;

            internal Tab(TabLayout parent, int position, TextView view)
            {
                _parent = parent;
                Position = position;
                View = view;
            }

            internal TextView View { get; }
            public int Position { get; }
            public Java.Lang.ICharSequence TextFormatted => View.TextFormatted;

            public Tab SetText(Java.Lang.ICharSequence text)
            {
                View.TextFormatted = text;
                return this;
            }

            public void Select() => _parent.Select(Position);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab)
            {
                Tab = tab;
            }

            public Tab Tab { get; }
        }
    }
}

namespace Android.Support.Transitions
{
    public class TransitionValues : Java.Lang.Object
    {
        public View View { get; set; }
        public IDictionary<string, Java.Lang.Object> Values { get; } = new Dictionary<string, Java.Lang.Object>();
    }

    public abstract class Transition : Java.Lang.Object
    {
        /// <summary>
        /// Targets, duration, interpolator and delay are ignored in this stub; the support library
        /// keeps them and uses them when the transition runs.
        /// </summary>
        public Transition AddTarget(View target) => this;
        public virtual Transition SetDuration(long duration) => this;
        public virtual Transition SetInterpolator(ITimeInterpolator interpolator) => this;
        public Transition SetStartDelay(long startDelay) => this;

        public virtual void CaptureStartValues(TransitionValues transitionValues)
        {
        }

        public virtual void CaptureEndValues(TransitionValues transitionValues)
        {
        }

        public virtual Animator CreateAnimator(ViewGroup sceneRoot, TransitionValues startValues, TransitionValues endValues) => null;
    }

    public abstract class Visibility : Transition
    {
    }

    public class ChangeBounds : Transition
    {
    }

    public class ChangeTransform : Transition
    {
    }

    public class Recolor : Transition
    {
    }

    public class Fade : Visibility
    {
    }

    public class Slide : Visibility
    {
        public Slide(int slideEdge)
        {
        }
    }

    public class TransitionSet : Transition
    {
        public const int OrderingTogether = 0;
        public const int OrderingSequential = 1;

        public TransitionSet AddTransition(Transition transition) => this;
        public override Transition SetDuration(long duration) => this;
        public override Transition SetInterpolator(ITimeInterpolator interpolator) => this;
        public TransitionSet SetOrdering(int ordering) => this;
    }

    public static class TransitionManager
    {
        /// <summary>
        /// Does nothing in this stub, unlike the support library, which animates the scene root's
        /// next layout changes with the transition.
        /// </summary>
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
        }
    }
}

namespace Android.Support.Constraints
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context)
        {
        }

        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ConstraintSet : Java.Lang.Object
    {
        /// <summary>
        /// Every method of this class has an empty body in this stub; in the support library they
        /// record constraints and ApplyTo sets them on the layout.
        /// </summary>
        public void ApplyTo(ConstraintLayout constraintLayout)
        {
        }

        public void Clone(ConstraintLayout constraintLayout)
        {
        }

        public void ConstrainHeight(int viewId, int height)
        {
        }

        public void ConstrainWidth(int viewId, int width)
        {
        }

        public void SetGuidelineBegin(int guidelineID, int margin)
        {
        }
    }
}

namespace Android.Support.CustomTabs
{
    public sealed class CustomTabsIntent : Java.Lang.Object
    {
        /// <summary>
        /// Prints the address in this stub instead of opening it in a custom tab.
        /// </summary>
        public void LaunchUrl(Context context, Android.Net.Uri url) => Platform.Print("OPEN URL (custom tab): " + url);

        public sealed class Builder : Java.Lang.Object
        {
            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class AppCompatDrawableManager : Java.Lang.Object
    {
        static readonly AppCompatDrawableManager Instance = new AppCompatDrawableManager();

        public static AppCompatDrawableManager Get() => Instance;
        public Drawable GetDrawable(Context context, int resId) => context.Resources.GetDrawable(resId);
    }

    public class LinearLayoutCompat : ViewGroup
    {
        public LinearLayoutCompat(Context context) : base(context)
        {
        }

        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public string Title { get; set; }
    }

    public class SearchView : LinearLayoutCompat
    {
        public SearchView(Context context) : base(context)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Iconified { get; set; } = true;
        public string Query { get; private set; } = "";
        public string QueryHint { get; set; }
        public event EventHandler<CloseEventArgs> Close;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        public void SetQuery(string query, bool submit)
        {
            Query = query ?? "";
            if (submit)
            {
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, Query));
            }
        }

        /// <summary>The close (x) button (host command).</summary>
        internal void PerformClose()
        {
            var args = new CloseEventArgs(false);
            Close?.Invoke(this, args);
            if (!args.Handled)
            {
                Query = "";
                Iconified = true;
            }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                NewText = query;
            }

            public bool Handled { get; set; }
            public string NewText { get; }
            public string Query => NewText;
        }

        public class CloseEventArgs : EventArgs
        {
            public CloseEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        /// <summary>
        /// reverseLayout is ignored in this stub, unlike the support library, which lays items out
        /// from the end when it is true.
        /// </summary>
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            Orientation = orientation;
        }

        public int Orientation { get; set; }

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
        {
            return new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
        }

        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override bool CanScrollVertically() => Orientation == Vertical;

        /// <summary>Measuring does nothing here, so every position fits and is laid out.</summary>
        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            DetachAndScrapAttachedViews(recycler);
            for (var i = 0; i < state.ItemCount; i++)
            {
                AddView(recycler.GetViewForPosition(i));
            }
        }
    }

    /// <summary>
    /// SpanCount is stored but unused in this stub, so items are laid out as in the linear manager,
    /// unlike the support library, which puts SpanCount items in each row or column.
    /// </summary>
    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }
    }

    /// <summary>
    /// Runs its layout manager's layout pass, as a device does, when an adapter or layout manager is
    /// set, the data change or a layout is requested; holders are created and bound as the layout
    /// manager asks for their views. Scrolling does nothing.
    /// </summary>
    public class RecyclerView : ViewGroup
    {
        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly RecycledViewPool _pool = new RecycledViewPool();
        Adapter _adapter;
        LayoutManager _layout;
        OnFlingListener _fling;
        bool _queued;
        bool _structureChanged;

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public bool HasFixedSize { get; set; }
        /// <summary>
        /// A fixed value in this stub; the support library reads it from the device's view
        /// configuration.
        /// </summary>
        public int MaxFlingVelocity => 8000;

        /// <summary>
        /// Decorations are dropped in this stub, unlike the support library, which applies their
        /// offsets and drawing to the children.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor)
        {
        }

        public int ComputeVerticalScrollOffset() => 0;

        public virtual bool DispatchNestedPreScroll(int dx, int dy, int[] consumed, int[] offsetInWindow, int type) => false;

        /// <summary>
        /// Only the fling listener is consulted here; the support library also scrolls the list
        /// when no listener takes the fling.
        /// </summary>
        public bool Fling(int velocityX, int velocityY) => _fling != null && _fling.OnFling(velocityX, velocityY);
        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);
        public RecycledViewPool GetRecycledViewPool() => _pool;
        public Adapter GetAdapter() => _adapter;
        public LayoutManager GetLayoutManager() => _layout;

        public void SetAdapter(Adapter adapter)
        {
            var old = _adapter;
            old?.Owners.Remove(this);
            _adapter = adapter;
            adapter?.Owners.Add(this);
            _layout?.OnAdapterChanged(old, adapter);
            QueueLayout(true);
        }

        public void SetItemAnimator(ItemAnimator animator)
        {
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (layout != null)
            {
                layout.Owner = this;
            }
            QueueLayout(true);
        }

        public void SetOnFlingListener(OnFlingListener onFlingListener) => _fling = onFlingListener;

        /// <summary>
        /// Does nothing in this stub, unlike the support library, which scrolls the list by dx and
        /// dy.
        /// </summary>
        public void SmoothScrollBy(int dx, int dy)
        {
        }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        internal ViewHolder HolderAt(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

        /// <summary>Queues a layout pass; a changed structure drops every holder first.</summary>
        internal void QueueLayout(bool structureChanged)
        {
            _structureChanged |= structureChanged;
            if (_queued)
            {
                return;
            }
            _queued = true;
            Platform.Post(() =>
            {
                _queued = false;
                Layout();
            });
        }

        void Layout()
        {
            var structureChanged = _structureChanged;
            _structureChanged = false;
            if (structureChanged)
            {
                RemoveAllViews();
                _holders.ToList().ForEach(Recycle);
            }
            if (_adapter == null || _layout == null)
            {
                return;
            }
            if (Width == 0 && Height == 0)
            {
                // Nothing is measured here: the view fills the screen, as a match_parent list does.
                Right = Left + Context.Resources.DisplayMetrics.WidthPixels;
                Bottom = Top + Context.Resources.DisplayMetrics.HeightPixels;
            }
            _layout.OnLayoutChildren(new Recycler(this), new State { Count = _adapter.ItemCount, StructureChanged = structureChanged });
            _holders.Where(h => h.ItemView.ParentGroup != this).ToList().ForEach(Recycle);
        }

        void Recycle(ViewHolder holder)
        {
            _holders.Remove(holder);
            holder.AdapterPosition = -1;
            _adapter?.OnViewRecycled(holder);
        }

        /// <summary>
        /// A new holder is created for each position that needs one in this stub; the support
        /// library first reuses a recycled holder of the same view type.
        /// </summary>
        ViewHolder Create(int position)
        {
            var type = _adapter.GetItemViewType(position);
            var holder = _adapter.OnCreateViewHolder(this, type);
            holder.ItemViewType = type;
            holder.AdapterPosition = position;
            _adapter.OnBindViewHolder(holder, position);
            holder.ItemView.ParentGroup?.RemoveView(holder.ItemView);
            holder.ItemView.LayoutParameters ??= _layout.GenerateDefaultLayoutParams();
            _holders.Add(holder);
            return holder;
        }

        internal void Rebind(int position)
        {
            var holder = HolderAt(position);
            if (holder != null)
            {
                Platform.Post(() =>
                {
                    if (_adapter != null && position < _adapter.ItemCount && holder.AdapterPosition == position)
                    {
                        _adapter.OnBindViewHolder(holder, position);
                    }
                });
            }
            _layout?.OnItemsUpdated(this, position, 1);
            QueueLayout(false);
        }

        internal void Inserted(int positionStart, int itemCount)
        {
            foreach (var holder in _holders.Where(h => h.AdapterPosition >= positionStart))
            {
                holder.AdapterPosition += itemCount;
            }
            _layout?.OnItemsAdded(this, positionStart, itemCount);
            QueueLayout(false);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Owners = new List<RecyclerView>();

            public bool HasStableIds { get; set; }
            public abstract int ItemCount { get; }
            public virtual long GetItemId(int position) => -1;
            public virtual int GetItemViewType(int position) => 0;
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            void Changed()
            {
                foreach (var owner in Owners.ToList())
                {
                    owner._layout?.OnItemsChanged(owner);
                    owner.QueueLayout(true);
                }
            }

            public void NotifyDataSetChanged() => Changed();

            public void NotifyItemChanged(int position)
            {
                foreach (var owner in Owners.ToList())
                {
                    owner.Rebind(position);
                }
            }

            /// <summary>
            /// Range changes, insertions and removals drop every holder and lay out again in this
            /// stub, unlike the support library, which updates only the given positions.
            /// </summary>
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Changed();
            public void NotifyItemInserted(int position) => Changed();
            public void NotifyItemRangeInserted(int positionStart, int itemCount)
            {
                foreach (var owner in Owners.ToList())
                {
                    owner.Inserted(positionStart, itemCount);
                }
            }

            public void NotifyItemRemoved(int position) => Changed();
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Changed();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new ArgumentException("itemView may not be null");
            }

            public int AdapterPosition { get; internal set; } = -1;
            /// <summary>
            /// Equals AdapterPosition in this stub; in the support library the two can differ while
            /// adapter updates wait for the next layout.
            /// </summary>
            public int LayoutPosition => AdapterPosition;
            public View ItemView { get; set; }
            public int ItemViewType { get; internal set; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
        }

        public abstract class OnFlingListener : Java.Lang.Object
        {
            public abstract bool OnFling(int velocityX, int velocityY);
        }

        public class RecycledViewPool : Java.Lang.Object
        {
            /// <summary>
            /// Empty in this stub, unlike the support library, which limits how many holders of
            /// that view type are kept for reuse.
            /// </summary>
            public void SetMaxRecycledViews(int viewType, int max)
            {
            }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public sealed class Recycler : Java.Lang.Object
        {
            readonly RecyclerView _owner;

            internal Recycler(RecyclerView owner)
            {
                _owner = owner;
            }

            public View GetViewForPosition(int position) => (_owner.HolderAt(position) ?? _owner.Create(position)).ItemView;
        }

        public class State : Java.Lang.Object
        {
            internal int Count;
            internal bool StructureChanged;

            public int ItemCount => Count;
            public bool DidStructureChange() => StructureChanged;
        }

        /// <summary>Lays out the recycler view's children in its layout pass: the views it adds are the ones shown.</summary>
        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Owner;

            public int ChildCount => Owner?.ChildCount ?? 0;
            public int Height => Owner?.Height ?? 0;
            public int Width => Owner?.Width ?? 0;
            public int ItemCount => Owner?._adapter?.ItemCount ?? 0;
            public bool ItemPrefetchEnabled { get; set; }

            public void AddView(View child) => AddView(child, -1);

            public void AddView(View child, int index)
            {
                child.ParentGroup?.RemoveView(child);
                Owner.AddView(child, index);
            }

            public virtual bool CanScrollHorizontally() => false;
            public virtual bool CanScrollVertically() => false;
            public virtual int ComputeHorizontalScrollExtent(State state) => 0;
            public virtual int ComputeHorizontalScrollOffset(State state) => 0;
            public virtual int ComputeHorizontalScrollRange(State state) => 0;
            public virtual int ComputeVerticalScrollExtent(State state) => 0;
            public virtual int ComputeVerticalScrollOffset(State state) => 0;
            public virtual int ComputeVerticalScrollRange(State state) => 0;

            /// <summary>
            /// Removes the views without keeping their holders in this stub; the support library
            /// scraps them into the recycler for reattaching.
            /// </summary>
            public void DetachAndScrapAttachedViews(Recycler recycler) => Owner?.RemoveAllViews();

            public View FindViewByPosition(int position) => Owner?.HolderAt(position)?.ItemView;
            public abstract LayoutParams GenerateDefaultLayoutParams();
            public View GetChildAt(int index) => Owner?.GetChildAt(index);
            public int GetItemViewType(View view) => Owner?.GetChildViewHolder(view)?.ItemViewType ?? 0;
            public int GetPosition(View view) => Owner?.GetChildViewHolder(view)?.AdapterPosition ?? -1;

            /// <summary>
            /// Sets the bounds directly in this stub, unlike the support library, which adds
            /// decoration insets before laying the child out.
            /// </summary>
            public void LayoutDecorated(View child, int left, int top, int right, int bottom)
            {
                child.Left = left;
                child.Top = top;
                child.Right = right;
                child.Bottom = bottom;
            }

            /// <summary>
            /// Both measure methods are empty in this stub, so child sizes are not measured, unlike
            /// the support library.
            /// </summary>
            public void MeasureChild(View child, int widthUsed, int heightUsed)
            {
            }

            public void MeasureChildWithMargins(View child, int widthUsed, int heightUsed)
            {
            }

            /// <summary>
            /// Does nothing in this stub, unlike the support library, which moves every child by
            /// dy.
            /// </summary>
            public void OffsetChildrenVertical(int dy)
            {
            }

            public virtual void OnAdapterChanged(Adapter oldAdapter, Adapter newAdapter)
            {
            }

            public virtual void OnItemsAdded(RecyclerView recyclerView, int positionStart, int itemCount)
            {
            }

            public virtual void OnItemsChanged(RecyclerView recyclerView)
            {
            }

            public virtual void OnItemsUpdated(RecyclerView recyclerView, int positionStart, int itemCount)
            {
            }

            public virtual void OnLayoutChildren(Recycler recycler, State state)
            {
            }

            public virtual void OnRestoreInstanceState(IParcelable state)
            {
            }

            public virtual IParcelable OnSaveInstanceState() => null;

            public void RemoveAllViews() => Owner?.RemoveAllViews();

            public void RemoveAndRecycleView(View child, Recycler recycler)
            {
                Owner.RemoveView(child);
                Owner.Recycle(Owner.GetChildViewHolder(child));
            }

            public void RequestLayout() => Owner?.QueueLayout(false);

            public virtual int ScrollHorizontallyBy(int dx, Recycler recycler, State state) => 0;

            public virtual void ScrollToPosition(int position)
            {
            }

            public virtual int ScrollVerticallyBy(int dy, Recycler recycler, State state) => 0;
        }
    }
}
