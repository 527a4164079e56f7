/*
 * Lays out a RecyclerView as a vertically scrolling grid. The first item is a double-size cell
 * spanning two columns and two rows at the top left, and all other items are single cells filling
 * the remaining slots row by row. On a structural change, OnLayoutChildren computes every item's
 * rectangle in content coordinates once and keeps them in _rectanglesByPosition, along with the
 * content's total height. Scrolling only moves _verticalOffset, then adds or recycles views by
 * comparing which rectangles meet the viewport before and after the move. The offset is also what
 * the scrollbar methods report and what the saved state carries across recreation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.OS;
using Android.Support.V7.Widget;
using Java.Interop;
using Rectangle = System.Drawing.Rectangle;

namespace Brirolin.Droid.Views.Showcase
{
    public class ShowcaseOnTvGridLayoutManager : RecyclerView.LayoutManager
    {
        public const int CellMinWidth = 225;
        public const int CellMinHeight = 127;
        /// <summary>
        /// Cell height is cell width divided by this ratio, truncated; e.g. a 1920 px wide view
        /// with 4 columns gives 480 by 271 cells and a 960 by 542 first cell.
        /// </summary>
        public const float CellAspectRatio = 1.77f;

        /// <summary>
        /// Must be at least 2 for the double-width first cell to fit in a row.
        /// </summary>
        private int _columnCount;

        private int _normalCellWidth;
        private int _normalCellHeight;
        private int _largeCellWidth;
        private int _largeCellHeight;
        /// <summary>
        /// Per-position rectangles in content coordinates, where y = 0 is the top of the first row;
        /// empty until the first structural layout.
        /// </summary>
        private Rectangle[] _rectanglesByPosition = new Rectangle[0];

        /// <summary>
        /// How far the content is scrolled down, in pixels; screen y is content y minus this value.
        /// </summary>
        private int _verticalOffset;
        private int _totalItemsHeight;

        public ShowcaseOnTvGridLayoutManager(int columnCount)
        {
            _columnCount = columnCount;
        }

        /// <summary>
        /// Rectangles are rebuilt only when the adapter structure changed. On any other layout
        /// pass, the visible children are laid out again with the existing rectangles.
        /// </summary>
        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            var structureChanged = state.DidStructureChange();
            // All attached views are scrapped on every pass so the visible ones can be placed
            // again from the rectangles.
            DetachAndScrapAttachedViews(recycler);
            if (!structureChanged)
            {
                foreach (var position in GetVisiblePositions())
                {
                    AddItemAtPosition(recycler, position);
                }
                return;
            }

            // Cell sizes follow the current view width, integer-divided by the column count.
            _normalCellWidth = Width / _columnCount;
            _normalCellHeight = (int) (_normalCellWidth / CellAspectRatio);
            _largeCellWidth = _normalCellWidth * 2;
            _largeCellHeight = _normalCellHeight * 2;

            _totalItemsHeight = 0;
            _rectanglesByPosition = new Rectangle[ItemCount];
            for (var i = 0; i < ItemCount; i++)
            {
                var rectangle = GetRectangleForPosition(i);
                // The total height is the lowest bottom edge of any rectangle, and scrolling and
                // the scrollbar measure against it.
                if (_totalItemsHeight < rectangle.Bottom)
                {
                    _totalItemsHeight = rectangle.Bottom;
                }

                _rectanglesByPosition[i] = rectangle;
            }

            if (_rectanglesByPosition.Length == 0)
            {
                _verticalOffset = 0;
                return;
            }

            // If the content now ends above the bottom of the current viewport, the view jumps
            // back to the top rather than clamping to the end.
            if (_totalItemsHeight < _verticalOffset + Height)
            {
                _verticalOffset = 0;
            }

            var visiblePositions = GetVisiblePositions();
            foreach (var position in visiblePositions)
            {
                AddItemAtPosition(recycler, position);
            }
        }

        private List<int> GetVisiblePositions()
        {
            // The window reaches one normal cell height above and below the screen, so rows about
            // to scroll in are already laid out.
            var y = _verticalOffset - _normalCellHeight;
            var height = Height + 2 * _normalCellHeight;
            var visibleRectangle = new Rectangle(0, y, Width, height);

            var visiblePositions = new List<int>();
            for (var i = 0; i < ItemCount; i++)
            {
                var rectangle = _rectanglesByPosition[i];
                if (visibleRectangle.IntersectsWith(rectangle))
                {
                    visiblePositions.Add(i);
                }
            }

            return visiblePositions;
        }

        private Rectangle GetRectangleForPosition(int position)
        {
            if (position == 0)
            {
                // The first item fills columns 0 and 1 of rows 0 and 1.
                return new Rectangle(0, 0, _largeCellWidth, _largeCellHeight);
            }

            var offset = 0;
            var extraOffset = 0;
            // Rows 0 and 1 each have columns - 2 free slots right of the large cell, so items 1 to
            // 2 * columns - 4 go there, and tripleXPositionCount is the first item after them.
            // Example with 4 columns: item 1 becomes slot 2 (row 0, column 2), item 2 slot 3, item
            // 3 adds 3 to reach slot 6 (row 1, column 2), item 4 slot 7; item 5 subtracts 5 and
            // adds two rows, landing at row 2, column 0.
            var lastRowPosition = (_columnCount - 2);
            var tripleXPositionCount = lastRowPosition * 2 + 1;
            if (position < tripleXPositionCount)
            {
                offset = position <= lastRowPosition ? 1 : 3;
            }
            else
            {
                offset = -tripleXPositionCount;
                extraOffset = 2;
            }

            position += offset;

            var column = position % _columnCount;
            var x = column * _normalCellWidth;

            var row = position / _columnCount + extraOffset;
            var y = row * _normalCellHeight;

            return new Rectangle(x, y, _normalCellWidth, _normalCellHeight);
        }

        private void AddItemAtPosition(RecyclerView.Recycler recycler, int position)
        {
            var rectangle = _rectanglesByPosition[position];
            var view = recycler.GetViewForPosition(position);

            var layoutParams = view.LayoutParameters;
            // The cell size is written into the layout params so measuring gives the view exactly
            // the rectangle's size.
            layoutParams.Width = rectangle.Width;
            layoutParams.Height = rectangle.Height;

            AddView(view, position);
            MeasureChildWithMargins(view, 0, 0);

            // Content coordinates become on-screen ones by subtracting the scroll offset.
            LayoutDecorated(view, rectangle.Left, rectangle.Top - _verticalOffset, rectangle.Right,
                rectangle.Bottom - _verticalOffset);
        }

        public override bool CanScrollVertically()
        {
            return true;
        }

        public override int ScrollVerticallyBy(int dy, RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // Content shorter than the view does not scroll and consumes nothing.
            if (Height > _totalItemsHeight)
            {
                return 0;
            }

            var delta = dy;
            if (dy > 0)
            {
                // A downward scroll stops with the content's bottom at the view's bottom. Example:
                // total 2000, view 1000, offset 900 and dy 300 give delta 100.
                if (_verticalOffset + Height + dy > _totalItemsHeight)
                {
                    delta = _totalItemsHeight - _verticalOffset - Height;
                }
            }
            else if (dy < 0)
            {
                // An upward scroll stops at offset 0.
                if (_verticalOffset + dy <= 0)
                {
                    delta = -_verticalOffset;
                }
            }

            Scroll(delta, recycler);

            // Returning the amount actually moved tells RecyclerView how much of dy was consumed.
            return delta;
        }

        private void Scroll(int delta, RecyclerView.Recycler recycler)
        {
            // Visible sets are taken with the old and the new offset. Items only in the old set
            // are recycled, items only in the new set are added at places computed from the
            // updated offset, and children in both sets are only shifted.
            var before = GetVisiblePositions();
            OffsetChildrenVertical(-delta);
            _verticalOffset += delta;
            var after = GetVisiblePositions();

            var positionsToAdd = after.Except(before).ToList();
            var positionsToRemove = before.Except(after).ToList();

            foreach (var position in positionsToRemove)
            {
                var view = FindViewByPosition(position);
                RemoveAndRecycleView(view, recycler);
            }

            foreach (var position in positionsToAdd)
            {
                AddItemAtPosition(recycler, position);
            }
        }

        public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
        {
            // AddItemAtPosition overwrites width and height with the cell size, so these defaults
            // do not decide the final size.
            return new RecyclerView.LayoutParams(RecyclerView.LayoutParams.MatchParent, RecyclerView.LayoutParams.WrapContent);
        }

        public override void OnAdapterChanged(RecyclerView.Adapter oldAdapter, RecyclerView.Adapter newAdapter)
        {
            // Views from the old adapter are dropped.
            RemoveAllViews();
        }

        public override void ScrollToPosition(int position)
        {
            // Positions past the computed rectangles are ignored.
            if (position >= _rectanglesByPosition.Length)
            {
                return;
            }

            var rectangle = _rectanglesByPosition[position];
            var offset = rectangle.Top;
            // The item's top becomes the top of the viewport unless that would scroll past the
            // end; then the offset clamps to the last full screen, or to 0 for short content.
            // Example: total 2000, view 1000 and item top 1500 give offset 1000.
            _verticalOffset = offset + Height < _totalItemsHeight ? offset : Math.Max(0, _totalItemsHeight - Height);
            // The next layout pass places the children using the new offset.
            RequestLayout();
        }

        public override int ComputeVerticalScrollRange(RecyclerView.State state)
        {
            // Scrollbar range, offset and extent are pixel values in the same content space, so
            // the thumb matches the real scroll position.
            return _totalItemsHeight;
        }

        public override int ComputeVerticalScrollOffset(RecyclerView.State state)
        {
            return _verticalOffset;
        }

        public override int ComputeVerticalScrollExtent(RecyclerView.State state)
        {
            return Height;
        }

        public override IParcelable OnSaveInstanceState()
        {
            var saveState = new SaveState();
            saveState.VerticalOffset = _verticalOffset;
            return saveState;
        }

        public override void OnRestoreInstanceState(IParcelable state)
        {
            var saveState = state.JavaCast<SaveState>();
            // Only the offset is restored; rectangles are still rebuilt on the next structural
            // layout.
            _verticalOffset = saveState.VerticalOffset;
        }

        public class SaveState : Java.Lang.Object, IParcelable
        {
            public int VerticalOffset;

            /// <summary>
            /// Android looks up a public static CREATOR field on Parcelable classes; ExportField
            /// exposes this method's result under that name.
            /// </summary>
            [Java.Interop.ExportField("CREATOR")]
            public static SaveStateCreator InitializeCreator()
            {
                return new SaveStateCreator();
            }

            public void WriteToParcel(Parcel dest, [Android.Runtime.GeneratedEnum] ParcelableWriteFlags flags)
            {
                dest.WriteInt(VerticalOffset);
            }

            public int DescribeContents()
            {
                // 0 means the parcel holds no special objects such as file descriptors.
                return 0;
            }
        }

        public class SaveStateCreator : Java.Lang.Object, IParcelableCreator
        {
            public Java.Lang.Object CreateFromParcel(Parcel source)
            {
                // Reads the single int in the order WriteToParcel wrote it.
                return new SaveState {VerticalOffset = source.ReadInt()};
            }

            public Java.Lang.Object[] NewArray(int size)
            {
                return new Java.Lang.Object[size];
            }
        }
    }
}
