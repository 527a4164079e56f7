/*
 * A themed dialog that copies the AlertDialog API on top of its own layout. The layout has a
 * message text, up to three buttons in a holder, and a title styled with TitleSpan. The
 * constructor inflates DialogCustomAlert and caches its views. SetContentView(View) switches to
 * the no-message layout, caches views again and puts the given view at the top of the root. Call
 * it before setting the message or buttons, because the new layout replaces views configured
 * earlier.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;

namespace Brirolin.Droid.Utilities
{
    public sealed class CustomAlertDialog : Dialog
    {
        /// <summary>
        /// The theme is kept so Initialise can apply button colours again after a layout switch.
        /// </summary>
        readonly int _theme;
        TextView _message;
        Button _positive;
        Button _negative;
        Button _neutral;
        LinearLayout _buttonHolder;
        LinearLayout _root;
        public CustomAlertDialog(Context c, int theme) : base(c, theme)
        {
            _theme = theme;
            SetContentView(Resource.Layout.DialogCustomAlert);
            Initialise();
        }
        void Initialise()
        {
            _message = FindViewById<TextView>(Resource.Id.txtMessage);
            _buttonHolder = FindViewById<LinearLayout>(Resource.Id.llButtonHolder);
            _positive = FindViewById<Button>(Resource.Id.btnPositive);
            _negative = FindViewById<Button>(Resource.Id.btnNegative);
            _neutral = FindViewById<Button>(Resource.Id.btnNeutral);
            _root = FindViewById<LinearLayout>(Resource.Id.rootDialog);
            SetupButtonColours(_theme);

        }
        public override void SetTitle(int titleId)
        {
            // The string is resolved and passed through the ICharSequence overload, so titles set
            // by either overload get the TitleSpan.
            string raw = Context.GetString(titleId);
            SpannableString t = new SpannableString(raw);
            // The span covers the whole title, from 0 to its length.
            t.SetSpan(new TitleSpan(), 0, t.Length(), SpanTypes.ExclusiveInclusive);
            SetTitle(t);
        }
        public override void SetTitle(Java.Lang.ICharSequence rawTitle)
        {
            SpannableString t = new SpannableString(rawTitle);
            t.SetSpan(new TitleSpan(), 0, t.Length(), SpanTypes.ExclusiveInclusive);
            base.SetTitle(t);
        }
        public void SetMessage(int resId)
        {
            _message.SetText(resId);
        }
        public void SetMessage(string message)
        {
            _message.Text = message;
        }
        public void SetPositiveButton(int text, EventHandler onClick)
        {
            _positive.SetText(text);
            // Click += adds to any handlers already attached, so calling this twice runs both
            // handlers on a single click.
            _positive.Click += onClick;
            _positive.Visibility = ViewStates.Visible;
            // The holder is shown whenever any button is set, since the layout may start with it
            // hidden.
            _buttonHolder.Visibility = ViewStates.Visible;
        }
        public void SetPositiveButton(string text, EventHandler onClick)
        {
            _positive.Text = text;
            _positive.Click += onClick;
            _positive.Visibility = ViewStates.Visible;
            _buttonHolder.Visibility = ViewStates.Visible;
        }
        public void SetNegativeButton(int text, EventHandler onClick)
        {
            _negative.SetText(text);
            _negative.Click += onClick;
            _negative.Visibility = ViewStates.Visible;
            _buttonHolder.Visibility = ViewStates.Visible;
        }
        public void SetNegativeButton(string text, EventHandler onClick)
        {
            _negative.Text = text;
            _negative.Click += onClick;
            _negative.Visibility = ViewStates.Visible;
            _buttonHolder.Visibility = ViewStates.Visible;
        }
        public void SetNeutralButton(int text, EventHandler onClick)
        {
            _neutral.SetText(text);
            _neutral.Click += onClick;
            _neutral.Visibility = ViewStates.Visible;
            _buttonHolder.Visibility = ViewStates.Visible;
            // The weight sum becomes 3 once the neutral button is shown, so the holder's width is
            // shared among three weighted buttons.
            _buttonHolder.WeightSum = 3;
        }
        public void SetNeutralButton(string text, EventHandler onClick)
        {
            _neutral.Text = text;
            _neutral.Click += onClick;
            _neutral.Visibility = ViewStates.Visible;
            _buttonHolder.Visibility = ViewStates.Visible;
            _buttonHolder.WeightSum = 3;
        }
        public override void SetContentView(View view)
        {
            // This calls the int overload, not this override, so there is no recursion. Initialise
            // must follow because the old view references belong to the replaced layout.
            SetContentView(Resource.Layout.DialogCustomAlertNoMessage);
            Initialise();
            // Remove default message
            _message.Visibility = ViewStates.Gone;
            // Index 0 places the custom view before the existing children of the root.
            _root.AddView(view, 0);
        }
        void SetupButtonColours(int theme)
        {
            int[] buttonIds;
            // Index 0 of buttonIds is used as a background drawable and index 1 as a colour state
            // list resource.
            ThemingUtilities.GetPrimaryButtonResources(theme, out buttonIds);
            _positive.SetBackgroundResource(buttonIds[0]);
            ColorStateList stateList = ImageUtilites.GetColorStateList(Context, buttonIds[1]);
            _positive.SetTextColor(stateList);

            // Only the positive and negative buttons get theme colours. The neutral button keeps
            // the layout's look.
            ThemingUtilities.GetSecondaryButtonResources(theme, out buttonIds);
            _negative.SetBackgroundResource(buttonIds[0]);
            stateList = ImageUtilites.GetColorStateList(Context, buttonIds[1]);
            _negative.SetTextColor(stateList);

        }
    }
}
