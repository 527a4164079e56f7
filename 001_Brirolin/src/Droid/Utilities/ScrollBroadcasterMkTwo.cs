/*
 * Keeps several ListViews scrolled in step. A user's touch on one list is replayed on every other
 * registered list, and those replayed events feed a shared GestureDetector. Its down callback runs
 * the touched list's action, and its fling callback starts polling the shared ScrollPosition every
 * 50 ms. Scroll events from the touched list keep that position current. Once a fling leaves it
 * unchanged between two polls, every list is moved to it with SetSelectionFromTop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Extensions;

namespace Brirolin.Droid.Utilities
{
    public sealed class ScrollBroadcasterMkTwo
        : Java.Lang.Object
            , AbsListView.IOnScrollListener, 
            View.IOnTouchListener, 
            GestureDetector.IOnGestureListener
    {
        const long FlingEndDelay = 50; // How long to wait for the fling to end before synchronising the lists.

        /// <summary>
        /// A set, so adding the same list twice keeps a single entry.
        /// </summary>
        readonly ISet<View> _listSet;
        /// <summary>
        /// Run when the detector sees a down gesture while that list is the touch source.
        /// </summary>
        readonly IDictionary<ListView, Action<MotionEvent>> _callbacksOnDown;
        readonly ScrollPosition _scrollPosition;
        /// <summary>
        /// Position from the previous fling poll, compared with the current one to detect that the
        /// fling has stopped.
        /// </summary>
        readonly ScrollPosition _previousFlingPosition;

        GestureDetector _gestureDetector;
        bool _listScrolling;
        /// <summary>
        /// Non-null only while a touch is being replayed on the other lists; OnTouch uses it to
        /// tell a replayed event from the user's own touch.
        /// </summary>
        ListView _currentTouchSource;
        ListView _flingList;
        
        /// <summary>
        /// When set, scroll events from the lists are not used to update the shared scroll position.
        /// </summary>
        bool _ignoreListEvents;

        public ScrollPosition ScrollPosition
        {
            get { return _scrollPosition; }
        }

        public bool IsClickEnabled
        {
            get;
            set;
        }

        public bool ParentViewTouchScrolling
        {
            get;
            set;
        }

        public ScrollBroadcasterMkTwo(Context c)
        {
            _listSet = new HashSet<View>();
            _callbacksOnDown = new Dictionary<ListView, Action<MotionEvent>>();
            _scrollPosition = new ScrollPosition();
            _previousFlingPosition = new ScrollPosition();
            _gestureDetector = new GestureDetector(c, this);
        }

        public void AddList(ListView list, Action<MotionEvent> callbackOnDown = null)
        {
            // A new list starts at the current shared position; a new callback replaces any
            // earlier one for the same list.
            _listSet.Add(list);
            list.SetOnTouchListener(this);
            list.SetSelectionFromTop(_scrollPosition.Position, _scrollPosition.Top);

            if (callbackOnDown == null) return;

            if (_callbacksOnDown.ContainsKey(list))
            {
                _callbacksOnDown.Remove(list);
            }
            _callbacksOnDown.Add(list, callbackOnDown);
        }

        public void RemoveList(ListView list)
        {
            _listSet.Remove(list);

            if (_callbacksOnDown.ContainsKey(list))
            {
                _callbacksOnDown.Remove(list);
            }
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if (_ignoreListEvents || view.ChildCount <= 0) return;

            // Lists without child views are skipped; otherwise the list writes into the shared
            // position through UpdateScrollPosition.
            view.UpdateScrollPosition(_scrollPosition);
        }

        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
            // True while scrolling or flinging; OnDown returns it so that a down which stops a
            // moving list is consumed.
            _listScrolling = scrollState != ScrollState.Idle;
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            var list = (ListView) v;

            // Replayed event: this list stops reporting scroll events, and the gesture detector
            // decides whether the event is consumed.
            if (_currentTouchSource != null)
            {
                list.SetOnScrollListener(null);

                try
                {
                    return _gestureDetector.OnTouchEvent(e);
                }
                catch (ObjectDisposedException)
                {
                    // See: https://developer.xamarin.com/api/type/Android.Views.GestureDetector/
                    _gestureDetector = new GestureDetector(_currentTouchSource.Context, this);
                    return _gestureDetector.OnTouchEvent(e);
                }
            }
            if (e.ActionMasked == MotionEventActions.Down)
            {
                // A new touch starts - use list events again.
                _ignoreListEvents = false;
            }

            // The touched list becomes the one whose scrolling updates the shared position; each
            // replay below re-enters OnTouch through the branch above.
            list.SetOnScrollListener(this);

            _currentTouchSource = list;

            foreach (var l in _listSet.Where(l => l != _currentTouchSource && l is ListView))
            {
                l.DispatchTouchEvent(e);
            }

            _currentTouchSource = null;

            // Returning false lets the touched list handle the event normally.
            return false;
        }

        public bool OnDown(MotionEvent e)
        {
            // Runs the callback registered for the list the user touched, if there is one.
            _callbacksOnDown.TryGetValue(_currentTouchSource, out Action<MotionEvent> callback);

            callback?.Invoke(e);

            return _listScrolling;
        }

        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            OnFlingStarted();
            return false;
        }

        public void OnLongPress(MotionEvent e)
        {
        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {
        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return true;
        }

        public void Synchronise()
        {
            foreach (var listView in _listSet)
            {
                UpdatePosition(listView);
            }
        }

        void OnFlingStarted()
        {
            // Polling runs on the first registered ListView; First throws when none is registered.
            _flingList = (ListView)_listSet.First(l => l is ListView);
            _flingList.PostDelayed(TrackFlingState, FlingEndDelay);
            _previousFlingPosition.Set(_scrollPosition);
        }

        void TrackFlingState()
        {
            var curFlingPosition = _scrollPosition;
            // An unchanged position between two polls, 50 ms apart, means the fling has stopped.
            if (_previousFlingPosition.Equals(curFlingPosition))
            {
                // Sometimes this callback seems to be fired twice - remove any pending callbacks
                // so the position is only sent to the other lists once.
                _flingList.RemoveCallbacks(TrackFlingState);
                OnFlingEnded();
            }
            else
            {
                _previousFlingPosition.Set(curFlingPosition);
                _flingList.PostDelayed(TrackFlingState, FlingEndDelay);
            }
        }

        void OnFlingEnded()
        {
            // Removes the fling list's top padding from the offset before pushing it, e.g. Top -30
            // with PaddingTop 8 becomes -38.
            _scrollPosition.Set(_scrollPosition.Position, _scrollPosition.Top - _flingList.PaddingTop);
            Synchronise();
        }

        void UpdatePosition(View v)
        {
            if (!(v is ListView list)) return;

            // Posted to the list's message queue; the lambda reads the shared position when it
            // runs, not when it is posted.
            list.Post(() => list.SetSelectionFromTop(_scrollPosition.Position, _scrollPosition.Top));
        }
    }
}
