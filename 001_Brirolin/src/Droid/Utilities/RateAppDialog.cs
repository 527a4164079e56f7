/*
 * A two-step rating dialog. The user first picks a happy or sad face, and the face images are then
 * swapped for buttons. OK opens the Play Store listing when happy, or a feedback email when sad.
 * Later and No only report to the rating service. Every dismissal notifies the service and sends
 * one analytics event built from the choice fields. DisplayIfRequired shows the dialog only when
 * the build config allows rating and the service says the popup is due.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Views;
using Android.Widget;
using Android.Util;
using Brirolin.Droid.Extensions;
using Brirolin.Shared.Interfaces;
using System;

using Brirolin.Shared.Utilities;
using Uri = Android.Net.Uri;

namespace Brirolin.Droid.Utilities
{
    /// <summary>
    /// This extends Dialog to create a pop up that lets you know it's time to rate your app
    /// </summary>
    public sealed class RateAppDialog : Dialog
    {
        /// <summary>
        /// Resolved once, in the static constructor, on first use of the type, so IRateAppService
        /// must be registered in the container before that.
        /// </summary>
        private static readonly IRateAppService RateApp;

        private const string StoreLink = "market://details?id={0}";
        private const string EmailLink = "mailto:";

        /// <summary>
        /// These three flags are set by the click handlers and read only by SendAnalytics when the
        /// dialog is dismissed.
        /// </summary>
        private bool _isHappy;
        private bool _madeInitialChoice;
        private bool _leftFeedback;

        private readonly View _images;
        private readonly View _buttons;
        private readonly TextView _message;

        static RateAppDialog()
        {
            RateApp = ServiceLocator.Container.Resolve<IRateAppService>();
        }

        public RateAppDialog(Context context)
            : base(context, Resource.Style.RateAppDialogTheme)
        {
            // Android needs window features requested before content is set, so this call must
            // stay ahead of SetContentView.
            RequestWindowFeature((int)WindowFeatures.NoTitle);

            SetContentView(Resource.Layout.rate_app_dialog);

            _images = FindViewById(Resource.Id.images);
            _buttons = FindViewById(Resource.Id.buttons);
            _message = FindViewById<TextView>(Resource.Id.message);
            var happyImage = FindViewById<ImageView>(Resource.Id.happy);
            var sadImage = FindViewById<ImageView>(Resource.Id.sad);
            var okButton = FindViewById<Button>(Resource.Id.ok_button);
            var laterButton = FindViewById<Button>(Resource.Id.later_button);
            var noButton = FindViewById<Button>(Resource.Id.no_button);

            happyImage.Click += (sender, args) => TransitionToButtons(true);
            sadImage.Click += (sender, args) => TransitionToButtons(false);
            laterButton.Click += LaterOnClick;
            okButton.Click += OkOnClick;
            noButton.Click += NoOnClick;

            // The dismiss handler runs on every dismissal, including after each button and when
            // the dialog is cancelled. So PopupDismissed and analytics always follow the button's
            // own service call.
            DismissEvent += OnDismissEvent;
        }

        private void OnDismissEvent(object sender, EventArgs eventArgs)
        {
            RateApp.PopupDismissed();

            SendAnalytics();
        }

        private void LaterOnClick(object sender, EventArgs eventArgs)
        {
            _leftFeedback = false;

            RateApp.RateLater();

            Dismiss();
        }

        private void NoOnClick(object sender, EventArgs eventArgs)
        {
            _leftFeedback = false;

            // Declining is reported as AppRated, the same call OK makes, whereas Later uses
            // RateLater.
            RateApp.AppRated();

            Dismiss();
        }

        private void OkOnClick(object sender, EventArgs eventArgs)
        {
            // This is marked true before the store or email launch is attempted, so analytics
            // record feedback even if the launch fails or no email app exists.
            _leftFeedback = true;

            if (_isHappy)
                LinkToPlayStore();
            else
                LaunchFeedbackEmail();

            RateApp.AppRated();

            Dismiss();
        }

        private void TransitionToButtons(bool isHappy)
        {
            _isHappy = isHappy;
            _madeInitialChoice = true;

            _images.Visibility = ViewStates.Gone;
            _buttons.Visibility = ViewStates.Visible;
            // The happy or sad message replaces the prompt text once the buttons are shown.
            _message.SetText(_isHappy ? Resource.String.rate_app_happy_message : Resource.String.rate_app_sad_message);
        }

        private void LinkToPlayStore()
        {
            try
            {
                var link = string.Format(StoreLink, Context.PackageName);

                var intent = new Intent("android.intent.action.VIEW");
                intent.SetData(Uri.Parse(link));
                Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // A failed store launch is only logged; OkOnClick still reports the app as rated
                // and dismisses.
                Log.Warn("RateAppDialog", "failed to launch store intent, {0}", ex);
            }
        }

        private void LaunchFeedbackEmail()
        {
            var email = Context.GetString(Resource.String.rate_app_feedback_email);
            var subject = Context.GetString(Resource.String.rate_app_feedback_email_subject);

            var email_intent = new Intent("android.intent.action.SENDTO");
            email_intent.SetData(Uri.Parse(EmailLink));
            email_intent.PutExtra(Intent.ExtraEmail, new[] { email });
            email_intent.PutExtra(Intent.ExtraSubject, subject);

            // If no activity handles SENDTO with mailto, nothing is launched and no error is
            // raised.
            if (email_intent.ResolveActivity(Context.PackageManager) != null)
                Context.StartActivity(email_intent);
        }

        private void SendAnalytics()
        {
            string status, action;

            // Event mapping: with no face chosen, status and action are both "Dismiss". Happy with
            // OK gives "Happy"/"Go to Play Store". Sad with Later or No gives "Sad"/"Dismiss".
            if (_madeInitialChoice)
            {
                if (_isHappy)
                {
                    status = "Happy";
                    action = _leftFeedback ? "Go to Play Store" : "Dismiss";
                }
                else
                {
                    status = "Sad";
                    action = _leftFeedback ? "Send Email" : "Dismiss";
                }
            }
            else
            {
                status = "Dismiss";
                action = "Dismiss";
            }

            var analytics = ServiceLocator.Container.Resolve<IAnalytics>();
            analytics.SendEvent("Review Call to Action", status, action);
        }

        /// <summary>
        /// Handles the logic each time the app is opened to see if the user should be prompted to rate the app
        /// If so, it displays the rate app dialog
        /// </summary>
        /// <param name="c">The context that is starting</param>
        public static void DisplayIfRequired(Context c)
        {
            var allowAppRating = c.WithBuildConfig().AllowAppRating;
            // The build-config flag is checked first, so when rating is disabled the service is
            // never asked whether to show the popup.
            if (!allowAppRating || !RateApp.ShouldShowPopup())
                return;
            var dialog = new RateAppDialog(c);
            dialog.Show();
        }
    }
}
