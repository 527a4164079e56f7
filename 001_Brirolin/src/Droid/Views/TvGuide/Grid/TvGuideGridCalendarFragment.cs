/*
 * Shows a small calendar button that expands into a panel of day labels covering a week back and a
 * week ahead, and reports the tapped day's offset from today. OnCreate restores the expanded flag,
 * and OnCreateView builds the views, fills the labels and re-expands without animation when
 * needed. Expand and Collapse resize the container through a ConstraintSet, swap button and panel
 * visibility and background, and toggle a scrim tap that collapses the panel. A tapped day goes to
 * a callback found through TargetFragment or a tagged fragment, after which the panel collapses.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.Constraints;
using Android.Support.V4.App;
using Android.Support.V4.View.Animation;
using Android.Support.Transitions;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Globalization;
using Brirolin.Droid.Controls.Animations;
using Brirolin.Droid.Views.Home;

namespace Brirolin.Droid.Views.TvGuide.Grid
{
    public class TvGuideGridCalendarFragment : Fragment
    {
        /// <summary>
        /// Bundle key for _expanded, written in OnSaveInstanceState and read in OnCreate.
        /// </summary>
        private const string Expanded = "expanded";

        /// <summary>
        /// Expanded panel size in dp, which Expand turns into pixels for the current screen. The
        /// collapsed size comes from a dimension resource that is already in pixels.
        /// </summary>
        private const int ExpandedWidthDp = 265;
        private const int ExpandedHeightDp = 236;

        private ImageButton _calendarButton;
        private ConstraintLayout _calendarScrimLayout;
        private Android.Views.ViewGroup _calendarContainer;
        private Android.Views.ViewGroup _calendarLayout;
        /// <summary>
        /// True while the panel is open. Expand and Collapse keep it in step, and it is restored
        /// across recreation.
        /// </summary>
        private bool _expanded;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The bundle is null on first creation, which leaves the panel collapsed.
            if (savedInstanceState != null)
            {
                _expanded = savedInstanceState.GetBoolean(Expanded);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.tvguide_grid_calendar_fragment, container, false);

            _calendarButton = view.FindViewById<ImageButton>(Resource.Id.calendar_button);
            _calendarButton.Click += CalendarButton_Click;

            _calendarScrimLayout = view.FindViewById<ConstraintLayout>(Resource.Id.calendar_scrim_layout);
            _calendarContainer = view.FindViewById<Android.Views.ViewGroup>(Resource.Id.calendar_container);
            // The container starts with the collapsed background, and Expand and Collapse replace
            // it each time they run.
            _calendarContainer.Background = GetCollapsedCalendarBackground();
            _calendarLayout = view.FindViewById<Android.Views.ViewGroup>(Resource.Id.calendar_layout);

            SetDateLabels(view);

            // A restored open state is applied without animation, since the view is being built
            // rather than changed by the user.
            if (_expanded)
            {
                Expand(false);
            }

            return view;
        }

        private void SetDateLabels(View view)
        {
            // Three rows of seven labels, where the row index is the week and the column is
            // DayOfWeek with Sunday at 0. Today always lands in the middle row, so the seven days
            // on each side never run off the top or bottom. Fifteen labels get dates and the other
            // six stay as inflated.
            var dateViews = new[]
            {
                new[]{
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_1),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_2),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_3),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_4),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_5),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_6),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_day_7)
                },
                new[]{
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_1),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_2),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_3),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_4),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_5),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_6),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_1_7)
                },
                new[]{
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_1),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_2),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_3),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_4),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_5),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_6),
                    view.FindViewById<TextView>(Resource.Id.tvguide_grid_calendar_week_2_7)
                }
            };

            // Local date, so offsets count calendar days as the user sees them.
            var today = DateTime.Now;
            var weekIndex = 1;
            var dayOfWeekIndex = (int)today.DayOfWeek;
            var tv = dateViews[weekIndex][dayOfWeekIndex];
            tv.Text = today.Day.ToString(CultureInfo.InvariantCulture);
            // Offset 0 marks today. TextView_Click reads this tag to tell the callback which day
            // was chosen.
            tv.SetTag(Resource.Id.tvguide_grid_calendar_offset_tag, 0);
            tv.Clickable = true;
            tv.Click += TextView_Click;
            // Only today's label gets the highlight background and white text.
            tv.SetBackgroundResource(Resource.Drawable.selected_calendar_day_background);
            tv.SetTextColor(Color.White);

            // Fill in the grid starting from today to the future
            for (var offset = 1; offset <= 7; offset++)
            {
                // Walks forward one column, wrapping from Saturday to Sunday on the next row. For
                // example, if today is Friday (5), offset 1 lands in row 1 column 6, offset 2
                // wraps to row 2 column 0, and offset 7 ends at row 2 column 5.
                dayOfWeekIndex++;
                if (dayOfWeekIndex == 7)
                {
                    weekIndex++; // the bottom view of the grid
                    dayOfWeekIndex = 0;
                }

                tv = dateViews[weekIndex][dayOfWeekIndex];
                var day = today.AddDays(offset);
                // Shows only the day of the month, formatted with invariant culture so the digits
                // do not depend on the device locale.
                tv.Text = day.Day.ToString(CultureInfo.InvariantCulture);
                tv.SetTag(Resource.Id.tvguide_grid_calendar_offset_tag, offset);
                tv.Clickable = true;
                tv.Click += TextView_Click;
            }

            // Fill in the grid starting from today to the past
            weekIndex = 1;
            // Resets to today's cell before walking backward.
            dayOfWeekIndex = (int)today.DayOfWeek;
            for (var offset = -1; offset >= -7; offset--)
            {
                // Walks back one column, wrapping from Sunday to Saturday on the row above. For
                // example, if today is Tuesday (2), offset -2 is row 1 column 0 and offset -3
                // wraps to row 0 column 6.
                dayOfWeekIndex--; // go in reverse
                if (dayOfWeekIndex == -1)
                {
                    weekIndex--; // the top view of the grid
                    dayOfWeekIndex = 6;
                }

                tv = dateViews[weekIndex][dayOfWeekIndex];
                var day = today.AddDays(offset);
                tv.Text = day.Day.ToString(CultureInfo.InvariantCulture);
                tv.SetTag(Resource.Id.tvguide_grid_calendar_offset_tag, offset);
                tv.Clickable = true;
                tv.Click += TextView_Click;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Only the open flag is saved, because the date labels are rebuilt from today's date
            // whenever the view is created.
            outState.PutBoolean(Expanded, _expanded);
        }

        private void CalendarButton_Click(object sender, EventArgs e)
        {
            Expand();
        }

        /// <summary>
        /// The scrim click subscribed here is paired with the unsubscribe in Collapse. This keeps
        /// one handler per open panel, so a tap outside the container closes it.
        /// </summary>
        private void Expand(bool animate = true)
        {
            _expanded = true;
            _calendarScrimLayout.Clickable = true;
            _calendarScrimLayout.Click += CalendarScrimLayout_Click;

            // Converts dp to pixels using the screen density. For example, at density 2.0, 265 dp
            // gives 530 px and 236 dp gives 472 px.
            var widthPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ExpandedWidthDp, Resources.DisplayMetrics);
            var heightPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ExpandedHeightDp, Resources.DisplayMetrics);

            // Cloning the scrim layout's current constraints means only the container's width and
            // height change when the set is applied.
            var constraints = new ConstraintSet();
            constraints.Clone(_calendarScrimLayout);
            constraints.ConstrainWidth(Resource.Id.calendar_container, widthPx);
            constraints.ConstrainHeight(Resource.Id.calendar_container, heightPx);

            // The transition starts before ApplyTo and the visibility changes because
            // BeginDelayedTransition records the current layout and animates the changes that
            // follow. If it were called after them, the change would jump instead of animating.
            if (animate)
            {
                var calendarButtonTransition = new Fade();
                calendarButtonTransition.AddTarget(_calendarButton);
                calendarButtonTransition.SetDuration(150);

                var calendarContentTransition = new Fade();
                calendarContentTransition.AddTarget(_calendarLayout);
                calendarContentTransition.SetDuration(100);

                // Sequential ordering: the button fades out over 150 ms, then the panel content
                // fades in over 100 ms.
                var fadeTransition = new TransitionSet();
                fadeTransition.SetOrdering(TransitionSet.OrderingSequential);
                fadeTransition.AddTransition(calendarButtonTransition);
                fadeTransition.AddTransition(calendarContentTransition);

                var changeBounds = new ChangeBounds();
                changeBounds.AddTarget(_calendarContainer);

                var cornerRadius = new CornerRadius();
                cornerRadius.AddTarget(_calendarContainer);

                var recolor = new Recolor();
                recolor.AddTarget(_calendarContainer);

                // The container's bounds change, CornerRadius and Recolor share a 200 ms
                // fast-out-slow-in timing.
                var cornerRadiusAndRecolor = new TransitionSet();
                cornerRadiusAndRecolor.SetInterpolator(new FastOutSlowInInterpolator());
                cornerRadiusAndRecolor.SetDuration(200);
                cornerRadiusAndRecolor.AddTransition(changeBounds);
                cornerRadiusAndRecolor.AddTransition(cornerRadius);
                cornerRadiusAndRecolor.AddTransition(recolor);

                // The outer set keeps the default ordering, so the fade sequence and the resize
                // run together.
                var transitions = new TransitionSet();
                transitions.AddTransition(fadeTransition);
                transitions.AddTransition(cornerRadiusAndRecolor);

                TransitionManager.BeginDelayedTransition(_calendarScrimLayout, transitions);
            }

            constraints.ApplyTo(_calendarScrimLayout);
            _calendarButton.Visibility = ViewStates.Gone;
            _calendarLayout.Visibility = ViewStates.Visible;

            // The expanded background replaces the collapsed one; each helper builds a new
            // drawable on every call.
            _calendarContainer.Background = GetExpandedCalendarBackground();
        }

        private void CalendarScrimLayout_Click(object sender, EventArgs e)
        {
            Collapse();
        }

        private void Collapse(bool animate = true)
        {
            // Unsubscribing and clearing Clickable lets taps reach the views under the scrim
            // again.
            _expanded = false;
            _calendarScrimLayout.Click -= CalendarScrimLayout_Click;
            _calendarScrimLayout.Clickable = false;

            // The collapsed size is the button size in pixels, so the container shrinks back to
            // the button's footprint.
            var size = Context.Resources.GetDimensionPixelSize(Resource.Dimension.tvguide_grid_calendar_button_size);
            var constraints = new ConstraintSet();
            constraints.Clone(_calendarScrimLayout);
            constraints.ConstrainWidth(Resource.Id.calendar_container, size);
            constraints.ConstrainHeight(Resource.Id.calendar_container, size);

            if (animate)
            {
                // This mirrors Expand in reverse: the content fades out over 50 ms, then the
                // button fades in over 100 ms, while the resize runs for 150 ms alongside.
                var calendarContentTransition = new Fade();
                calendarContentTransition.AddTarget(_calendarLayout);
                calendarContentTransition.SetDuration(100 / 2);

                var calendarButtonTransition = new Fade();
                calendarButtonTransition.AddTarget(_calendarButton);
                calendarButtonTransition.SetDuration(200 / 2);

                var fadeTransition = new TransitionSet();
                fadeTransition.SetOrdering(TransitionSet.OrderingSequential);
                fadeTransition.AddTransition(calendarContentTransition);
                fadeTransition.AddTransition(calendarButtonTransition);

                var changeBounds = new ChangeBounds();
                changeBounds.AddTarget(_calendarContainer);

                var cornerRadius = new CornerRadius();
                cornerRadius.AddTarget(_calendarContainer);

                var recolor = new Recolor();
                recolor.AddTarget(_calendarContainer);

                var collapseChanges = new TransitionSet();
                collapseChanges.SetInterpolator(new FastOutSlowInInterpolator());
                collapseChanges.SetDuration(300 / 2);
                collapseChanges.AddTransition(changeBounds);
                collapseChanges.AddTransition(cornerRadius);
                collapseChanges.AddTransition(recolor);

                var transitions = new TransitionSet();
                transitions.AddTransition(fadeTransition);
                transitions.AddTransition(collapseChanges);

                TransitionManager.BeginDelayedTransition(_calendarScrimLayout, transitions);
            }

            constraints.ApplyTo(_calendarScrimLayout);
            _calendarLayout.Visibility = ViewStates.Gone;
            _calendarButton.Visibility = ViewStates.Visible;

            _calendarContainer.Background = GetCollapsedCalendarBackground();
        }

        /// <summary>
        /// The collapsed look uses the accent colour and the button corner radius. The expanded
        /// look below uses its own colour and corner dimension.
        /// </summary>
        private MorphDrawable GetCollapsedCalendarBackground()
        {
            var color = Android.Support.V4.Content.ContextCompat.GetColor(Context, Resource.Color.accent);
            var cornerRadius = Context.Resources.GetDimension(Resource.Dimension.button_corner_radius);
            return new MorphDrawable(color, cornerRadius);
        }

        private MorphDrawable GetExpandedCalendarBackground()
        {
            var color = Android.Support.V4.Content.ContextCompat.GetColor(Context, Resource.Color.game_card_opaque);
            var cornerRadius = Context.Resources.GetDimension(Resource.Dimension.tvguide_grid_calendar_expanded_corners);
            return new MorphDrawable(color, cornerRadius);
        }

        private void TextView_Click(object sender, EventArgs e)
        {
            // Senders that are not TextViews or carry no offset tag are ignored. Only labels set
            // up by SetDateLabels have the tag.
            var textView = sender as TextView;
            if (textView == null)
                return;

            var tag = textView.GetTag(Resource.Id.tvguide_grid_calendar_offset_tag);
            if (tag == null)
                return;

            // Recovers the offset tagged in SetDateLabels, which ranges from -7 to 7.
            var offset = (int)tag;
            var callback = GetCallback();
            // With no callback, the tap is dropped and the panel stays open.
            if (callback == null)
                return;
            callback.NavigateToDayOffset(offset);

            // Collapse is posted 200 ms later on the scrim's queue rather than run inside this
            // click handler.
            _calendarScrimLayout.PostDelayed(() => Collapse(), 200);
        }

        private ITvGuideCalendarCallback GetCallback()
        {
            // A set TargetFragment takes precedence even if it does not implement the interface;
            // in that case null is returned and the activity lookup is not tried.
            var parentFragment = TargetFragment;
            if (parentFragment != null)
            {
                return TargetFragment as ITvGuideCalendarCallback;
            }

            // Otherwise the host activity must be a HomeActivity. The callback is then the
            // fragment tagged "tvgridguide" in its support fragment manager, or null if that
            // fragment is missing or does not implement the interface.
            var activity = (Activity as HomeActivity);
            var parentBecauseChildFragmentManagerCouldDetachTheFragment = activity.SupportFragmentManager.FindFragmentByTag("tvgridguide");
            return parentBecauseChildFragmentManagerCouldDetachTheFragment as ITvGuideCalendarCallback;
        }
    }
}
