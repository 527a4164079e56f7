// Stand-in for Android.Widget: text fields keep their text and raise TextChanged, checkable
// buttons toggle, list views create and bind an item view for every adapter position, toasts are
// printed by the host. Drawing and measuring do nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidStandIn;

namespace Android.Widget
{
    /// <summary>
    /// Toast.Show prints the text to the host output in this stub, unlike Android, which draws a
    /// transient popup over the screen.
    /// </summary>
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public enum ChoiceMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
    }

    public enum ScrollState
    {
        Idle = 0,
        TouchScroll = 1,
        Fling = 2,
    }

    public class Toast : Java.Lang.Object
    {
        string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { _text = context.GetString(resId) };
        public void Show() => Platform.Print("TOAST: " + _text);
    }

    public class TextView : View
    {
        Java.Lang.ICharSequence _text = new Java.Lang.String("");

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int CompoundDrawablePadding { get; set; }
        public GravityFlags Gravity { get; set; }
        public string Hint { get; set; }
        public ImeAction ImeOptions { get; set; }
        public IMovementMethod MovementMethod { get; set; }
        public Typeface Typeface { get; set; }

        public string Text
        {
            get => _text.ToString();
            set => TextFormatted = new Java.Lang.String(value ?? "");
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => _text;
            set
            {
                var before = _text.ToString().Length;
                _text = value ?? new Java.Lang.String("");
                var text = _text.ToString();
                TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
            }
        }

        public event EventHandler<EditorActionEventArgs> EditorAction;
        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => TextFormatted = text;
        public void SetText(int resid) => Text = Context.GetString(resid);

        /// <summary>The IME action key (host command).</summary>
        internal bool OnEditorAction(ImeAction action)
        {
            var args = new EditorActionEventArgs(false, action, null);
            EditorAction?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>
        /// Both SetTextColor overloads ignore their colour in this stub, unlike Android, where they
        /// change the colour the text is drawn in.
        /// </summary>
        public void SetTextColor(ColorStateList colors)
        {
        }

        public void SetTextColor(Color color)
        {
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
        }

        /// <summary>
        /// The style is dropped and Typeface returns the face as given, unlike Android, where a
        /// bold or italic style yields a derived typeface.
        /// </summary>
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2,
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public interface ICheckable : IJavaObject
    {
    }

    public abstract class CompoundButton : Button, ICheckable
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                {
                    return;
                }
                _checked = value;
                OnCheckedChanged();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        internal virtual void OnCheckedChanged()
        {
        }

        internal virtual void Toggle() => Checked = !Checked;

        /// <summary>
        /// This always returns true, unlike Android, where PerformClick returns whether a click
        /// listener handled the click.
        /// </summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            return true;
        }

        public void SetButtonDrawable(int resId)
        {
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }

        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal override void Toggle() => Checked = true;

        internal override void OnCheckedChanged()
        {
            if (Checked && ParentGroup is RadioGroup group)
            {
                foreach (var other in group.Children.OfType<RadioButton>().Where(r => r != this))
                {
                    other.Checked = false;
                }
            }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetSwitchTypeface(Typeface tf)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>What the image shows: a resource name, "bitmap" or null.</summary>
        internal string Source { get; set; }

        public void SetImageBitmap(Bitmap bm) => Source = bm == null ? null : "bitmap";
        public void SetImageDrawable(Drawable drawable) => Source = drawable == null ? null : "drawable";
        public void SetImageResource(int resId) => Source = resId == 0 ? null : Platform.Res.NameOf(resId) ?? resId.ToString();
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Progress is stored as given here, unlike Android, which keeps it within 0 to Max.
        /// </summary>
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public Drawable ProgressDrawable { get; set; }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }

        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }

        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }

        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public float WeightSum { get; set; }

        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context)
        {
        }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class NumberPicker : LinearLayout
    {
        public NumberPicker(Context context) : base(context)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal string[] DisplayedValues { get; private set; }
        public int MaxValue { get; set; }
        public int MinValue { get; set; }
        /// <summary>
        /// Value is stored as given in this stub, unlike Android, which keeps it within MinValue to
        /// MaxValue, or wraps it when WrapSelectorWheel is set.
        /// </summary>
        public int Value { get; set; }
        public bool WrapSelectorWheel { get; set; }
        public void SetDisplayedValues(string[] displayedValues) => DisplayedValues = displayedValues;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal DateTime Date { get; set; } = DateTime.Today;
        public int DayOfMonth => Date.Day;
        public int Month => Date.Month - 1;
        public int Year => Date.Year;
    }

    public class OverScroller : Java.Lang.Object
    {
        public OverScroller(Context context)
        {
        }

        /// <summary>
        /// CurrVelocity is fixed at 0 in this stub, unlike Android, which reports the current fling
        /// velocity; the same holds for Scroller.
        /// </summary>
        public float CurrVelocity => 0;
    }

    public class Scroller : Java.Lang.Object
    {
        public Scroller(Context context)
        {
        }

        public float CurrVelocity => 0;
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool IsEmpty { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter
    {
        bool AreAllItemsEnabled();
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;

        public abstract int Count { get; }
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool AreAllItemsEnabled() => true;
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public virtual int GetItemViewType(int position) => 0;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual bool IsEnabled(int position) => true;
        public virtual void NotifyDataSetChanged() => Changed?.Invoke();
        public virtual void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public BaseAdapter()
        {
        }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position)
        {
            var item = this[position];
            return item as Java.Lang.Object ?? new Java.Lang.Object { Value = item };
        }
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        bool _populateQueued;

        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        internal abstract IAdapter RawAdapter { get; }
        /// <summary>
        /// FirstVisiblePosition is fixed at 0 here, unlike Android, where it follows the scroll
        /// position.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public int Count => RawAdapter?.Count ?? 0;
        public event EventHandler<ItemClickEventArgs> ItemClick;

        public Java.Lang.Object GetItemAtPosition(int position) => position < 0 ? null : RawAdapter?.GetItem(position);

        /// <summary>Creates the item views on the next loop turn, once per burst of changes.</summary>
        internal void QueuePopulate()
        {
            if (_populateQueued)
            {
                return;
            }
            _populateQueued = true;
            Platform.Post(() =>
            {
                _populateQueued = false;
                Populate();
            });
        }

        /// <summary>
        /// Populate creates and binds a view for every adapter position, unlike Android's ListView,
        /// which makes views only for visible rows and recycles rows that scroll away.
        /// </summary>
        internal void Populate()
        {
            var old = Children.ToList();
            RemoveAllViews();
            var adapter = RawAdapter;
            if (adapter == null)
            {
                return;
            }
            for (var i = 0; i < adapter.Count; i++)
            {
                var convert = i < old.Count && adapter.GetItemViewType(i) == (int)(old[i].GetTag(PositionKey) ?? -1) ? old[i] : null;
                var view = adapter.GetView(i, convert, this);
                if (view == null)
                {
                    continue;
                }
                view.SetTag(PositionKey, adapter.GetItemViewType(i));
                view.ParentGroup?.RemoveView(view);
                AddView(view);
            }
        }

        internal const int PositionKey = -0x1234;

        /// <summary>Tap on the item at this position (host command).</summary>
        internal bool PerformItemClick(View view, int position)
        {
            if (ItemClick == null)
            {
                return false;
            }
            ItemClick(this, new ItemClickEventArgs(this, view, position, RawAdapter?.GetItemId(position) ?? 0));
            return true;
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        protected AdapterView(Context context) : base(context)
        {
        }

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public abstract T Adapter { get; set; }
        internal override IAdapter RawAdapter => Adapter;
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        IListAdapter _adapter;

        protected AbsListView(Context context) : base(context)
        {
        }

        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter oldAdapter)
                {
                    oldAdapter.Changed -= QueuePopulate;
                }
                _adapter = value;
                if (_adapter is BaseAdapter newAdapter)
                {
                    newAdapter.Changed += QueuePopulate;
                }
                QueuePopulate();
            }
        }

        public ChoiceMode ChoiceMode { get; set; }
        /// <summary>
        /// PointToPosition always gives InvalidPosition here, unlike Android, which maps the point
        /// to the row under it.
        /// </summary>
        public int PointToPosition(int x, int y) => InvalidPosition;

        /// <summary>
        /// The scroll listener is dropped and never called in this stub, unlike Android, which
        /// calls it when the list lays out and scrolls.
        /// </summary>
        public void SetOnScrollListener(IOnScrollListener l)
        {
        }

        public void SetSelector(int resID)
        {
        }

        /// <summary>
        /// This and ListView.SetSelectionFromTop do nothing here, unlike Android, where they move
        /// the list to the given row.
        /// </summary>
        public void SmoothScrollToPositionFromTop(int position, int offset)
        {
        }

        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }

        public void SetSelectionFromTop(int position, int y)
        {
        }
    }
}
