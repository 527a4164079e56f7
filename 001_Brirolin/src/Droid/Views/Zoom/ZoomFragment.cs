/*
 * Displays one programme event as a detail page and offers actions on it: record on a remote box,
 * watch on TV through the remote control, watch on this device through a deep link, and set or
 * cancel reminders, plus a coachmark overlay that explains each action icon. OnAttach reads the
 * ids and theme from the fragment arguments, OnCreate resolves the services, and OnCreateView
 * inflates the views and starts LoadData. LoadData fills the channel, the basic overview and then
 * the extended detail in stages, checking IsFragmentActive after each await before it touches any
 * view. The fields _item, _itemDetail, _showcaseEvent and _recordingState are shared state, read
 * through the Event and EventDetail properties by the many Update methods that repaint the icons.
 * Recording goes through a RemoteRecordHelper, which calls back into this fragment through the
 * host interface; timer messages and connectivity changes are subscribed in OnStart and removed in
 * OnStop.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using Com.Nostra13.Universalimageloader.Core.Listener;
using Com.Nostra13.Universalimageloader.Utils;
using Java.IO;
using Java.Interop;
using Brirolin.Droid.Adapters;
using Brirolin.Droid.Enums;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Fragments;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.RemoteControl;
using Brirolin.Shared;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Files;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Remote.Interfaces;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Extensions;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using static Android.Graphics.BitmapFactory;

namespace Brirolin.Droid.Views.Zoom
{
    /// <summary>
    /// Acts as host for the record helper built in LoadData: OnSetRecordingSuccess,
    /// OnSetRecordingFailure and OnHelperDismiss are its callbacks, and each does nothing once
    /// IsFragmentActive is false.
    /// </summary>
    public class ZoomFragment : Android.Support.V4.App.Fragment, Brirolin.Droid.Utilities.RemoteRecordHelper.IRemoteRecordHelperHost
    {
        /// <summary>
        /// Request code for the login/pairing screen started by
        /// DoLoginAndPairedCheckBeforeRecordRequest; OnActivityResult matches it to replay the
        /// record tap, and any other code goes to the base class.
        /// </summary>
        private const int LoginPairRequestCode = 678;
        /// <summary>
        /// Non-breaking space that replaces ordinary spaces in the "more info" label built in
        /// SetupDescription, so the label cannot wrap across two lines.
        /// </summary>
        private const char Nbsp = (char)0xA0;
        /// <summary>
        /// Exclusive upper bound for series and episode numbers in UpdateUi, so only values from 1
        /// to 99 produce a subtitle.
        /// </summary>
        private const int MaxSeriesEpisode = 100;
        private const int LogoBaseWidth = 72;
        private const int LogoBaseHeight = 72;

        private const int ResizeMode = 2;
        private const string ImgUrlFormat = "{0}/{1}x{2}-{3}{4}";

        public const string GenreFilm = "film";
        private const string StoreLink = "market://details?id={0}";

        /// <summary>
        /// Right margin in dp for each feature icon made by LoadIcon; it is scaled by display
        /// density, so at density 2.0 it becomes 16 pixels.
        /// </summary>
        private const int EventIconPadding = 8;

        /// <summary>
        /// Copied from the build configuration in OnCreate. When false, SetupIcons never attaches
        /// the record click handler, UpdateRecordingState hides the record icon, and UpdateRecord
        /// keeps it disabled.
        /// </summary>
        private bool RecordGloballyEnabled;

        /// <summary>
        /// Span that runs the given action on tap. The empty UpdateDrawState override skips the
        /// base class's underline and link colouring, so the ForegroundColorSpan applied in
        /// SetupDescription alone sets how the label looks.
        /// </summary>
        private class ClickSpan : ClickableSpan
        {
            private readonly Action _click;

            public ClickSpan(Action click)
            {
                _click = click;
            }

            public override void OnClick(View widget)
            {
                // Null-conditional, so a span built without an action ignores taps.
                _click?.Invoke();
            }

            public override void UpdateDrawState(TextPaint ds)
            {
            }
        }

        /// <summary>
        /// Static, so it is shared by every ZoomFragment in the process rather than held per page;
        /// once one page shows the default-box warning, no other page shows it again.
        /// </summary>
        private static bool _recordToDefaultBoxWarningDisplayed;

        /// <summary>
        /// Set in OnDetach and cleared in OnAttach. IsFragmentActive reads it after awaits, and
        /// volatile makes a write on one thread visible to reads on another.
        /// </summary>
        private volatile bool _onDetachTriggered;
        private IZoomFragmentHost _parent;

        private IRemoteControlManager _remoteControlManager;
        private IPairingManager _pairingManager;
        private IRecordingManager _recordingManager;
        private IReminderService _reminder;
        private IDatastore<Settings> _settingsDatastore;
        private IFeatureToggles2 _featureToggles;
        protected readonly IMessenger Messenger = ServiceLocator.Container.Resolve<IMessenger>();
        protected IAnalytics Analytics;
        private ISettingsService _settingsService;
        private IImageManager _imageManager;
        private DisplayImageOptions _imageOptions;
        private int _placeholderImageId;
        private int _titleId;
        private Color _highlightColour;
        private Utilities.RemoteRecordHelper _remoteRecordHelper;
        /// <summary>
        /// _item holds the overview from LoadBasicEvent or LoadSavedItemEvent, _itemDetail holds
        /// the extended record from LoadExtendedEvent, and _showcaseEvent holds the showcase entry;
        /// the Event and EventDetail properties choose among them.
        /// </summary>
        private Event _item;
        private Event _itemDetail;
        private ShowcaseEvent _showcaseEvent;
        private Channel _channel;
        private List<Channel> _channelList;
        /// <summary>
        /// Turns the on-demand media location into the programme id that GetDeepLinkUri puts into
        /// the episode link template.
        /// </summary>
        private readonly IDeepLinkProgrammeIdParser _deepLinkProgrammeIdParser = new DeepLinkProgrammeIdParser();

        protected int ThemeId;
        protected int ServiceId;
        protected int EventId;
        protected string LocalId;
        protected bool IsSinglePage;
        private RecordingState _recordingState;

        /// <summary>
        /// True once extended detail is in place. LoadExtendedEvent returns early while it is set,
        /// so a LoadData rerun after reconnecting keeps the current detail, and UpdateRecord keeps
        /// the record icon disabled until it becomes true.
        /// </summary>
        private bool _itemDetailLoaded;
        /// <summary>
        /// Whether the event had ended when last checked. UpdateProgress rechecks it only while it
        /// is false, so it flips to true once and at that moment triggers a recording-state
        /// refresh.
        /// </summary>
        private bool _itemTransmissionFinished;
        /// <summary>
        /// Set when LoadShowImage could not start a load, either because the view had not been
        /// measured or because there was no image id; ImageViewLayoutObserver retries only while it
        /// is true.
        /// </summary>
        private bool _imageLoadFailed;
        /// <summary>
        /// Rows fetched by LoadDeepLink: _simulcast only while the event is on air, _deepLink for
        /// the episode. GetDeepLinkUri and GetDeepLinkAppId read both.
        /// </summary>
        private DeepLinkRow _deepLink;
        private DeepLinkRow _simulcast;

        public Event Item => _item;

        public Event ItemDetail => _itemDetail;

        public ShowcaseEvent ShowcaseEvent => _showcaseEvent;

        public Channel Channel => _channel;

        /// <summary>
        /// The event shown on the page. In the Showcase theme a loaded showcase entry wins;
        /// otherwise it is the extended detail, then the overview. It is null until some load has
        /// succeeded.
        /// </summary>
        private Event Event
        {
            get
            {
                if (ChosenTheme == ThemeFlags.Showcase && _showcaseEvent != null)
                {
                    return _showcaseEvent;
                }

                return _itemDetail ?? _item;
            }
        }

        /// <summary>
        /// Like Event but with no fallback to the overview, so outside Showcase it stays null until
        /// the extended detail loads; UpdateOnDemandInfo and UpdateWatchOnTv test it for null.
        /// </summary>
        private Event EventDetail
        {
            get
            {
                if (ChosenTheme == ThemeFlags.Showcase && _showcaseEvent != null)
                {
                    return _showcaseEvent;
                }

                return _itemDetail;
            }
        }

        public int ChosenTheme { get; private set; }

        /// <summary>
        /// Fetched from the datastore on every access; nothing is cached here.
        /// </summary>
        private Settings Settings => _settingsDatastore.RetrieveData(null);

        protected IJanRainClient Jump => ServiceLocator.Container.Resolve<IJanRainClient>();

        /// <summary>
        /// Builds a new array on each access. UpdateIcons, IconHelpOnClick and IconSelected iterate
        /// it, and UpdateIcons treats its last entry, the help icon, separately from the other
        /// four.
        /// </summary>
        private ImageButton[] Icons => new[]
        {
            _iconRecord,
            _iconWatchOnTv,
            _iconWatchOnDevice,
            _iconSetReminder,
            _iconHelp,
        };

        private View _root;
        private ProgressBar _progress;
        private ImageView _programmeImage;
        private ImageView _programmeBadge;
        private ImageView _channelLogo;
        private TextView _title;
        private TextView _subtitle;
        private TextView _time;
        private TextView _onDemandInfo;
        private TextView _description;
        private View _detailHolder;
        private LinearLayout _otherEpisodes;
        private LinearLayout _previousEpisodes;
        private LinearLayout _showingAgain;
        private LinearLayout _iconHolder;

        private ImageButton _iconRecord;
        private ImageButton _iconWatchOnTv;
        private ImageButton _iconWatchOnDevice;
        private ImageButton _iconSetReminder;
        private ImageButton _iconHelp;

        private RelativeLayout _coachLayout;
        private ImageView _coachClose;
        private ImageView _coachNew;
        private TextView _coachTitle;
        private TextView _coachMessage;

        private RelativeLayout _holder;

        /// <summary>
        /// Coachmark mode is defined only by the overlay's visibility: IconHelpOnClick shows it,
        /// CoachCloseOnClick hides it, and the click handlers and Update methods branch on this
        /// value.
        /// </summary>
        private bool CoachmarksVisible => _coachLayout.Visibility == ViewStates.Visible;

        public override void OnAttach(Context activity)
        {
            base.OnAttach(activity);

            // Clear trigger flag
            _onDetachTriggered = false;

            // The host activity must implement IZoomFragmentHost; otherwise this cast throws
            // InvalidCastException while the fragment attaches.
            _parent = (IZoomFragmentHost)activity;

            if (Arguments == null)
            {
                throw new NullReferenceException("Arguments must be set for this fragment");
            }

            // Absent keys fall back to the defaults given here: the showcase style and the EPG
            // title, zero ids, a null localId and a multi-page host. Every later load is keyed by
            // these values.
            ThemeId = Arguments.GetInt("themeId", Resource.Style.ShowcaseTheme);
            _titleId = Arguments.GetInt("titleId", Resource.String.EpgTitle);
            ServiceId = Arguments.GetInt("serviceId");
            EventId = Arguments.GetInt("eventId");
            LocalId = Arguments.GetString("localId");
            IsSinglePage = Arguments.GetBoolean("isSinglePage", false);

            ChosenTheme = ThemeId;
        }

        public override void OnDetach()
        {
            base.OnDetach();
            _onDetachTriggered = true;
        }

        /// <summary>
        /// Resolves every service before OnCreateView runs, because SetupIcons and LoadData use
        /// them. The display options give the badge image a 150 ms fade-in and cache it both in
        /// memory and on disk.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var buildConfig = ServiceLocator.Container.Resolve<IBuildConfiguration>();
            RecordGloballyEnabled = buildConfig.RecordingEnabled;

            _settingsDatastore = ServiceLocator.Container.Resolve<IDatastore<Settings>>();
            _reminder = ServiceLocator.Container.Resolve<IReminderService>();
            Analytics = ServiceLocator.Container.Resolve<IAnalytics>();
            _featureToggles = ServiceLocator.Container.Resolve<IFeatureToggles2>();

            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _pairingManager = ServiceLocator.Container.Resolve<IPairingManager>();
            _recordingManager = ServiceLocator.Container.Resolve<IRecordingManager>();
            _settingsService = ServiceLocator.Container.Resolve<ISettingsService>();

            _imageManager = ServiceLocator.Container.Resolve<IImageManager>();
            _imageOptions = new DisplayImageOptions.Builder()
                .Displayer(new FadeInBitmapDisplayer(150))
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();
        }

        /// <summary>
        /// Does nothing until SetupContents has found the holder view, so a call made before the
        /// view exists is ignored.
        /// </summary>
        internal void AddBackgroundImage()
        {
            if (_holder != null)
            {
                SetupBackground(ChosenTheme);
            }
        }

        /// <summary>
        /// Picks the background drawable for the four known themes; any other theme value leaves
        /// the holder's background as it was.
        /// </summary>
        private void SetupBackground(int theme)
        {
            if (theme == ThemeFlags.Showcase)
            {
                _holder.SetBackgroundResource(Resource.Drawable.bg_showcase);
                return;
            }

            if (theme == ThemeFlags.TvGuide)
            {
                _holder.SetBackgroundResource(Resource.Drawable.bg_tvguide);
                return;
            }

            if (theme == ThemeFlags.Search)
            {
                _holder.SetBackgroundResource(Resource.Drawable.bg_search);
                return;
            }

            if (theme == ThemeFlags.SavedItems)
            {
                _holder.SetBackgroundResource(Resource.Drawable.bg_mytv);
                return;
            }
        }

        /// <summary>
        /// The order matters. SetupContents fills the view fields that SetupThemeColors and
        /// SetupIcons write to, and LoadData comes last because it writes into those views as its
        /// awaits complete.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _root = SetupContents(inflater, container);
            SetupThemeColors(ChosenTheme);
            SetupIcons();

            // Transitions
            var position = Arguments.GetInt("position", -1);
            // Transition names can only be set from API 21 on. The position suffix keeps each
            // page's names distinct, so position 3 appends "3" to both base names. A missing
            // position (-1) sets no names.
            if (position > -1 && (int)Build.VERSION.SdkInt >= 21)
            {
                _programmeImage.TransitionName = string.Concat(GetString(Resource.String.ProgrammeImageTransitionName), position);
                _channelLogo.TransitionName = string.Concat(GetString(Resource.String.ChannelLogoTransitionName), position);
            }

            // Horizontal padding supplied by the host to separate adjacent pages; an absent value
            // means no padding.
            var padding = Arguments.GetInt("page_separation", 0);
            _root.SetPadding(padding, 0, padding, 0);

            LoadData();

            return _root;
        }

        /// <summary>
        /// Removes the episode rows and clears the three bitmaps before the base teardown, so the
        /// image views no longer hold decoded images once the view is gone.
        /// </summary>
        public override void OnDestroyView()
        {
            OtherEpisodesAdapter.Cleanup(_otherEpisodes);
            OtherEpisodesAdapter.Cleanup(_previousEpisodes);
            OtherEpisodesAdapter.Cleanup(_showingAgain);

            _programmeImage.SetImageBitmap(null);
            _programmeBadge.SetImageBitmap(null);
            _channelLogo.SetImageBitmap(null);

            base.OnDestroyView();
        }

        /// <summary>
        /// The timer message drives UpdateProgress, and connectivity changes drive reloads. Both
        /// are removed in OnStop, so they only fire while the fragment is started. The two Update
        /// calls repaint state that may have changed while the page was stopped.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

            // Messaging Centre Setup
            Messenger.Subscribe(this, "ShortMaintenanceTimerElapsed", OnShortIntervalElapsed);
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

            UpdateWatchOnTv();
            UpdateReminder();
        }

        public override void OnStop()
        {
            base.OnStop();

            // Messaging Centre Cleanup
            Messenger.Unsubscribe(this, "ShortMaintenanceTimerElapsed");
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        /// <summary>
        /// Regaining a connection reruns the whole LoadData sequence. Losing it only repaints the
        /// icons, which hide or disable themselves through their IsConnected checks.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                LoadData();
            }
            else
            {
                UpdateIcons();
            }
        }

        /// <summary>
        /// Requires a signed-in user before consulting the pairing manager, so a pairing left over
        /// with no user reads as unpaired.
        /// </summary>
        private bool IsPaired()
        {
            var user = Jump.SignedInUser;
            if (user == null)
            {
                return false;
            }

            return _pairingManager.IsPaired;
        }

        /// <summary>
        /// Asks the recording manager for the state of LocalId and repaints the record icon. The
        /// IsFragmentActive check after the await keeps it from touching the views of a page closed
        /// in the meantime.
        /// </summary>
        public async Task UpdateRecordingState()
        {
            if (!RecordGloballyEnabled)
            {
                _recordingState = RecordingState.NONE;
                _iconRecord.Enabled = false;
                _iconRecord.Visibility = ViewStates.Gone;
                return;
            }

            _recordingState = await _recordingManager.GetRecordingState(LocalId);

            if (!IsFragmentActive())
            {
                return;
            }

            UpdateRecord();
        }

        /// <summary>
        /// Repairs series reminders. When the series, identified by event name and service id, has
        /// a reminder but this event does not, a reminder is added for this event. It returns early
        /// without an event or a channel because AddNewReminder uses both.
        /// </summary>
        private async Task SetupReminders()
        {
            if (Event == null || Channel == null)
            {
                return;
            }

            var hasReminderSet = await _reminder.HasReminderSet(Event);
            var reminderSeries = await _reminder.HasSeriesReminderSet(Event.name, Event.svcId);

            // Fix up any seasons that lost their settings
            if (reminderSeries && !hasReminderSet)
            {
                await _reminder.AddNewReminder(Event, Channel?.channelname, ThemeId, _titleId);
            }
        }

        /// <summary>
        /// Flag persisted through the settings service; PromptSetReminder shows its explanation
        /// dialog until this reads true.
        /// </summary>
        private bool HasEverSetReminder()
        {
            return _settingsService.ReadBool("HasEverSetReminder") == true;
        }

        private void SetHasEverSetReminderTrue()
        {
            _settingsService.WriteBool("HasEverSetReminder", true);
        }

        /// <summary>
        /// First-time flow: until the stored flag is set, an explanation dialog appears, and only
        /// its OK button sets both the flag and the reminder. Cancelling leaves both unset, so the
        /// dialog appears again next time. Later calls set the reminder straight away.
        /// </summary>
        private void PromptSetReminder()
        {
            if (!HasEverSetReminder())
            {
                var dialog = new CustomAlertDialog(Activity, GetDialogTheme());
                dialog.SetCanceledOnTouchOutside(true);
                dialog.SetCancelable(true);
                dialog.SetTitle(Resource.String.reminder_dialogTitle);
                dialog.SetMessage(Resource.String.reminder_dialogText);
                
                dialog.SetPositiveButton(Android.Resource.String.Ok, (o, e) =>
                {
                    SetHasEverSetReminderTrue();
                    SetReminderAsync();
                    dialog.Dismiss();
                });

                dialog.Show();
            }
            else
            {
                SetReminderAsync();
            }
        }

        /// <summary>
        /// For a series reminder, the dialog's Yes button (wired as the negative button) cancels
        /// the whole series and No only closes the dialog. A single reminder is cancelled without
        /// asking. Both cancel paths end in OnReminderCancelled, which repaints the icon and logs
        /// analytics.
        /// </summary>
        private async Task CancelReminder()
        {
            var isSeriesReminder = await _reminder.HasSeriesReminderSet(Event.name, Event.svcId);
            if (isSeriesReminder)
            {
                var dialog = new CustomAlertDialog(Activity, GetDialogTheme());
                dialog.SetCanceledOnTouchOutside(true);
                dialog.SetCancelable(true);
                dialog.SetTitle(Resource.String.CancelSeriesReminderTitle);
                dialog.SetMessage(Resource.String.CancelSeriesReminderMessage);
                dialog.SetPositiveButton(Resource.String.No, (o, e) =>
                {
                    dialog.Dismiss();
                });
                dialog.SetNegativeButton(Resource.String.Yes, async (o, e) =>
                {
                    await _reminder.CancelSeriesReminder(Event.name, Event.svcId);
                    OnReminderCancelled();
                    dialog.Dismiss();
                });
                
                dialog.Show();
            }
            else
            {
                await _reminder.CancelReminder(Event);
                OnReminderCancelled();
            }
        }

        /// <summary>
        /// Reads Event once so the checks and the call use the same object. It needs an attached
        /// activity, a channel and an event name; a null channel name is passed as an empty string.
        /// </summary>
        private async Task SetReminderAsync()
        {
            var evt = Event;
            if (Activity == null || Channel == null || evt?.name == null)
            {
                return;
            }

            var channelName = Channel.channelname ?? string.Empty;
            await _reminder.AddNewReminder(evt, channelName, ThemeId, _titleId);
            OnReminderSet("Set Reminder");
        }

        /// <summary>
        /// Repaints the reminder icon, logs the action with the event name, then lets RateAppDialog
        /// decide whether to prompt.
        /// </summary>
        private void OnReminderSet(string action)
        {
            UpdateReminder();
            Analytics.SendEvent("Reminders", action, Event.name);

            RateAppDialog.DisplayIfRequired(Activity);
        }

        private void OnReminderCancelled()
        {
            UpdateReminder();
            Analytics.SendEvent("Reminders", "Cancel Reminder", Event.name);
        }

        /// <summary>
        /// Loads in stages: show loading, placeholder, channel and logo, then the basic event for
        /// the theme. A valid basic event is drawn at once in an inactive state, then the extended
        /// detail is fetched. Valid detail creates the record helper and fills the detail section,
        /// icons and deep link. Every await is followed by an IsFragmentActive check so a closed
        /// page is never written to.
        /// </summary>
        private async void LoadData()
        {
            _parent.ShowLoading(LocalId);

            LoadPlaceHolderImage();

            _channel = await LoadChannel();
            if (_channel != null)
            {
                LoadChannelLogo(_channelLogo);
            }

            // get data immediately
            if (ChosenTheme == ThemeFlags.Showcase)
            {
                await LoadBasicShowcaseEvent();
            }
            else if (ChosenTheme == ThemeFlags.SavedItems)
            {
                await LoadSavedItemEvent();
            }
            else
            {
                await LoadBasicEvent();
            }

            if (!IsFragmentActive())
            {
                return;
            }

            var uiUpdated = false;
            if (IsBasicEventValid())
            {
                // we have enough to at least display the full page but in an inactive state
                uiUpdated = true;
                await InitialUiUpdate();
                if (!IsFragmentActive())
                {
                    return;
                }
            }

            UpdateOnDemandInfo();

            await LoadExtendedEvent();

            if (!IsFragmentActive())
            {
                return;
            }

            // In the Search theme the header is drawn once more after the extended fetch, so it
            // picks up detail values through the Event property.
            if (ThemeFlags.Search == ChosenTheme)
            {
                UpdateUi();
            }

            if (IsExtendedEventValid())
            {
                // The first draw was skipped because the basic event was invalid; the detail
                // stands in for the missing overview so that header and image code reading _item
                // has data.
                if (!uiUpdated)
                {
                    if (_item == null)
                    {
                        _item = _itemDetail;
                    }

                    await InitialUiUpdate();
                    if (!IsFragmentActive())
                    {
                        return;
                    }
                }

                // Created only when valid detail exists; SetRecording treats a null helper as
                // recording being unavailable.
                _remoteRecordHelper =
                    new Brirolin.Droid.Utilities.RemoteRecordHelper(
                        (BaseActivity)Activity, 
                        this, 
                        _itemDetail,
                        ChosenTheme,
                        _recordingManager, 
                        GetDialogTheme);

                _detailHolder.Visibility = ViewStates.Visible;

                UpdateExtendedUi();

                UpdateIcons();

                LoadDeepLink();
            }
            else
            {
                // No valid detail: when nothing filled the description, the no-info text is shown;
                // otherwise the basic data is enough to repaint the icons and look up deep links.
                if (string.IsNullOrEmpty(_description.Text))
                {
                    _description.Text = Resources.GetString(Resource.String.zoom_event_no_info);
                }
                else
                {
                    UpdateIcons();
                    LoadDeepLink();
                }
            }

            _parent.HideLoading(LocalId);
        }

        /// <summary>
        /// Search and any other theme get no placeholder here, so the image view keeps whatever it
        /// already shows.
        /// </summary>
        private void LoadPlaceHolderImage()
        {
            if (ChosenTheme == ThemeFlags.Showcase)
            {
                _programmeImage.SetImageResource(Resource.Drawable.placeholder_showcase);
                return;
            }

            if (ChosenTheme == ThemeFlags.TvGuide)
            {
                _programmeImage.SetImageResource(Resource.Drawable.placeholder_tvguide);
                return;
            }

            if (ChosenTheme == ThemeFlags.SavedItems)
            {
                _programmeImage.SetImageResource(Resource.Drawable.placeholder_mytv);
            }
        }

        /// <summary>
        /// The basic event counts as valid when it has a title: the showcase title in the Showcase
        /// theme, the event name otherwise.
        /// </summary>
        private bool IsBasicEventValid()
        {
            if (ChosenTheme == ThemeFlags.Showcase)
            {
                return !string.IsNullOrEmpty(_showcaseEvent?.sc_title);
            }

            return !string.IsNullOrEmpty(_item?.name);
        }

        /// <summary>
        /// Extended detail counts as valid only when it carries a name; LoadExtendedEvent's evtId
        /// patch can supply one.
        /// </summary>
        private bool IsExtendedEventValid()
        {
            return !string.IsNullOrEmpty(_itemDetail?.name);
        }

        /// <summary>
        /// Draws the header and icons first, then awaits the recording state before starting the
        /// progress bar, so the record icon keeps its default look until the state arrives.
        /// </summary>
        private async Task InitialUiUpdate()
        {
            UpdateUi();

            UpdateIcons();

            await UpdateRecordingState();
            if (!IsFragmentActive())
            {
                return;
            }

            UpdateProgress();
        }

        /// <summary>
        /// Starts LoadBasicEvent and returns its task for the caller to await.
        /// </summary>
        private Task LoadBasicShowcaseEvent()
        {
            var showcaseRepository = ServiceLocator.Container.Resolve<IShowcaseRepository>();
            // Read synchronously, before the basic event is loaded, so IsBasicEventValid can check
            // the showcase title in the Showcase theme.
            _showcaseEvent = showcaseRepository.GetEvent(ServiceId, EventId);
            
            return LoadBasicEvent();
        }

        /// <summary>
        /// Tries the event manager by LocalId first, then the EPG repository by service and event
        /// id. An overview found without an image borrows the image of the EPG copy, so
        /// LoadShowImage later has a path to load.
        /// </summary>
        private async Task LoadBasicEvent()
        {
            var eventManager = ServiceLocator.Container.Resolve<IEventManager>();
            _item = await eventManager.GetEventOverview(LocalId);
            var epgService = ServiceLocator.Container.Resolve<IEPGRepository>();
            if (_item == null)
            {
                _item = epgService.GetEventOverview(ServiceId, EventId);
            }

            if (_item != null && string.IsNullOrEmpty(_item.image))
            {
                var evt = epgService.GetEventOverview(ServiceId, EventId);
                if (evt != null)
                {
                    _item.image = evt.image;
                }
            }
        }

        /// <summary>
        /// Fetches extended detail once. A null result leaves _itemDetailLoaded false, so a later
        /// LoadData run tries again.
        /// </summary>
        private async Task LoadExtendedEvent()
        {
            if (_itemDetailLoaded) return;

            var eventManager = ServiceLocator.Container.Resolve<IEventManager>();
            _itemDetail = await eventManager.GetEventDetail(ServiceId, EventId);

            if (_itemDetail == null)
            {
                return;
            }

            //sometimes the detail request from the source fails, but we do have the data from the EPG/While pulling from the Source
            if (_itemDetail.evtId == 0)
            {
                // In the Showcase theme the id, name and start time come from the showcase entry,
                // so IsExtendedEventValid sees its title.
                if (ChosenTheme == ThemeFlags.Showcase)
                {
                    _itemDetail.evtId = _showcaseEvent.evtId;
                    _itemDetail.name = _showcaseEvent.sc_title;
                    _itemDetail.startTime = _showcaseEvent.startTime;
                }
                else
                {
                    _itemDetail.evtId = Event.evtId;
                    _itemDetail.name = Event.name;
                    _itemDetail.startTime = Event.startTime;
                }
            }

            // Set only after a non-null detail has been stored, which stops later LoadData runs
            // from fetching it again.
            _itemDetailLoaded = true;
        }

        /// <summary>
        /// Takes metadata from the recorded entry, or from the planned entry when there is no
        /// recorded one; metadata with a name also serves as the detail and is marked loaded, so
        /// LoadExtendedEvent is skipped. A Handler created on the current thread's looper then runs
        /// a refresh after 1000 ms.
        /// </summary>
        private async Task LoadSavedItemEvent()
        {
            var rpData = await _recordingManager.GetRecorded(LocalId) ?? await _recordingManager.GetPlanned(LocalId);

            _item = rpData?.metaData;
            if (IsBasicEventValid())
            {
                _itemDetail = _item;
                _itemDetailLoaded = true;
            }

            var handle = new Android.OS.Handler();
            handle.PostDelayed(
                async () =>
                {
                    try
                    {
                        // Context is null once the fragment has detached, so the delayed refresh
                        // stops here.
                        if (Context == null)
                        {
                            return;
                        }

                        _parent.ShowLoading(LocalId);

                        var epgService = ServiceLocator.Container.Resolve<IEPGRepository>();
                        var evt = await epgService.GetEventDetail(ServiceId, EventId);
                        // The EPG result replaces both events only when it carries a name, so an
                        // empty answer keeps the saved metadata.
                        if (evt != null && !string.IsNullOrEmpty(evt.name))
                        {
                            _item = evt;
                            _itemDetail = evt;
                        }

                        // Checked again after the await, because the fragment can detach while the
                        // EPG request is running.
                        if (Context == null)
                        {
                            return;
                        }
                        _parent.HideLoading(LocalId);

                        // Redraws the detail without rebuilding the feature icon row.
                        UpdateExtendedUi(false);

                        LoadDeepLink();
                    }
                    catch (Exception e)
                    {
                        // Any failure in the delayed refresh is reported through
                        // Crashes.TrackError instead of escaping the posted callback.
                        Crashes.TrackError(e);
                    }
                }, 1000);
        }

        /// <summary>
        /// Keeps the full channel list for the episode adapters. The displayed channel is the first
        /// one whose channelid equals ServiceId, or null when none matches.
        /// </summary>
        private async Task<Channel> LoadChannel()
        {
            var postcodeRepository = ServiceLocator.Container.Resolve<IPostcodeRepository>();
            _channelList = await postcodeRepository.GetChannelList();
            return _channelList.FirstOrDefault(c => c.channelid.Equals(ServiceId));
        }

        /// <summary>
        /// With the feature toggle off, the watch-on-device icon is hidden. Otherwise it needs an
        /// event with non-zero event and service ids. A simulcast row is fetched only while the
        /// event is on air and the episode row always, then UpdateWatchOnDevice shows or hides the
        /// icon.
        /// </summary>
        private async void LoadDeepLink()
        {
            if (!_featureToggles.IsEnabled("WatchOnDevice"))
            {
                this._iconWatchOnDevice.Visibility = ViewStates.Gone;
                return;
            }

            var evt = Event;

            if (evt == null || evt.evtId == 0 || evt.svcId == 0)
            {
                return;
            }

            var deepLinkService = ServiceLocator.Container.Resolve<IDeepLinkRepository>();

            if (evt.IsInProgress(DateTime.UtcNow))
            {
                _simulcast = await deepLinkService.GetSimulcast(evt.svcId);
            }

            _deepLink = await deepLinkService.GetEpisode(evt.svcId);

            if (!IsFragmentActive())
            {
                return;
            }

            UpdateWatchOnDevice();
        }

        /// <summary>
        /// While the event is on air, a non-empty simulcast URI wins. Otherwise an episode link is
        /// built only when the event has on-demand media with a location: the programme id parsed
        /// from that location replaces every "{programme_id}" in the template. Null means neither
        /// applies, and the icon is hidden.
        /// </summary>
        private string GetDeepLinkUri()
        {
            var evt = Event;
            if (evt == null)
            {
                return null;
            }

            if (evt.IsInProgress(DateTime.UtcNow))
            {
                if (!string.IsNullOrEmpty(_simulcast?.Uri))
                {
                    return _simulcast?.Uri;
                }
            }

            if (_deepLink?.Uri != null && evt.tstv != null && evt.tstv.mediaAvailable && !String.IsNullOrWhiteSpace(evt.tstv.mediaLocation))
            {
                var programmeId = _deepLinkProgrammeIdParser.GetProgrammeId(evt.tstv.mediaLocation);
                return _deepLink.Uri.Replace("{programme_id}", programmeId);
            }

            return null;
        }

        /// <summary>
        /// The episode row's app id wins over the simulcast's; the result is null when neither row
        /// was loaded.
        /// </summary>
        private string GetDeepLinkAppId()
        {
            return _deepLink?.AppId ?? _simulcast?.AppId;
        }

        /// <summary>
        /// Used when no installed app can open the deep link. It looks up the player for the app id
        /// and, when the player has a store id, opens the store page built from StoreLink through
        /// an ActionView intent. A missing app id or store id ends the method without any message.
        /// </summary>
        private async void InstallOnDemandPlayer()
        {
            var appId = GetDeepLinkAppId();
            if (appId == null)
            {
                return;
            }

            var deepLinkService = ServiceLocator.Container.Resolve<IDeepLinkRepository>();

            var player = await deepLinkService.GetPlayer(appId);
            if (player?.LocalStore == null)
            {
                return;
            }

            Analytics.SendEvent("Deep Link", "Install On Device", appId);

            var link = string.Format(StoreLink, player?.LocalStore);

            // Show in app store
            var intent = new Intent(Intent.ActionView);
            intent.SetData(global::Android.Net.Uri.Parse(link));
            StartActivity(intent);
        }

        /// <summary>
        /// Inflates without attaching to the container, as a fragment's view must be, and caches
        /// every child view in fields. The background is only set here for single-page hosts.
        /// </summary>
        private View SetupContents(LayoutInflater inflater, ViewGroup container)
        {
            var root = inflater.Inflate(Resource.Layout.frag_zoom_event, container, false);

            _progress = root.FindViewById<ProgressBar>(Resource.Id.show_progress);
            _channelLogo = root.FindViewById<ImageView>(Resource.Id.imageChannel);
            _programmeImage = root.FindViewById<ImageView>(Resource.Id.imageShow);
            _programmeBadge = root.FindViewById<ImageView>(Resource.Id.imageBadge);
            _time = root.FindViewById<TextView>(Resource.Id.textProgrammeTime);
            _title = root.FindViewById<TextView>(Resource.Id.textProgrammeTitle);
            _subtitle = root.FindViewById<TextView>(Resource.Id.textProgrammeSubtitle);
            _description = root.FindViewById<TextView>(Resource.Id.textProgrammeDescription);
            _onDemandInfo = root.FindViewById<TextView>(Resource.Id.textProgrammeInfo);
            _detailHolder = root.FindViewById(Resource.Id.detailHolder);
            _otherEpisodes = root.FindViewById<LinearLayout>(Resource.Id.layoutOtherEpisodes);
            _previousEpisodes = root.FindViewById<LinearLayout>(Resource.Id.layoutPrevious);
            _showingAgain = root.FindViewById<LinearLayout>(Resource.Id.layoutShowingAgain);
            _iconHolder = root.FindViewById<LinearLayout>(Resource.Id.iconHolder);

            _iconWatchOnDevice = root.FindViewById<ImageButton>(Resource.Id.btnIconWatchOnDevice);
            _iconSetReminder = root.FindViewById<ImageButton>(Resource.Id.btnIconSetReminder);

            _iconWatchOnTv = root.FindViewById<ImageButton>(Resource.Id.btnIconWatchOnTv);
            _iconRecord = root.FindViewById<ImageButton>(Resource.Id.btnIconRecord);
            _iconHelp = root.FindViewById<ImageButton>(Resource.Id.btnIconHelp);

            _coachLayout = root.FindViewById<RelativeLayout>(Resource.Id.coachLayout);
            _coachClose = root.FindViewById<ImageView>(Resource.Id.coachClose);
            _coachNew = root.FindViewById<ImageView>(Resource.Id.coachNew);
            _coachTitle = root.FindViewById<TextView>(Resource.Id.coachTitle);
            _coachMessage = root.FindViewById<TextView>(Resource.Id.coachMessage);

            _holder = root.FindViewById<RelativeLayout>(Resource.Id.holder);
            if (IsSinglePage)
            {
                AddBackgroundImage();
            }

            return root;
        }

        /// <summary>
        /// Acts only for finished events that have on-demand data, with one message when the media
        /// is available and another when it is not. In every other case the label is left as it
        /// was.
        /// </summary>
        private void UpdateOnDemandInfo()
        {
            var itemDetail = EventDetail;
            if (itemDetail != null && itemDetail.hasTstv && itemDetail.IsFinished(DateTime.UtcNow))
            {
                _onDemandInfo.Visibility = ViewStates.Visible;
                _onDemandInfo.SetText(itemDetail.tstv.mediaAvailable ? Resource.String.zoom_event_watch_on_demand : Resource.String.zoom_event_available_on_demand);
            }
        }

        /// <summary>
        /// Fills the header from Event, using the showcase texts in the Showcase theme. The
        /// progress maximum is the event duration, the same scale UpdateProgress uses, and the
        /// finished flag computed here feeds UpdateRecord.
        /// </summary>
        private void UpdateUi()
        {
            var evt = Event;
            if (evt == null)
            {
                return;
            }

            if (ChosenTheme == ThemeFlags.Showcase && _showcaseEvent != null)
            {
                _title.Text = _showcaseEvent.sc_title;
                _description.Text = _showcaseEvent.sc_description;
            }
            else
            {
                _title.Text = evt.name;
                _description.Text = evt.description;
            }

            _progress.Max = evt.duration;
            _itemTransmissionFinished = evt.IsFinished(DateTime.UtcNow);

            evt.UpdateBroadcastTime(_time);

            // Either number in 1..99 is enough: episode 3 with series 0 shows the subtitle, while
            // episode 150 with series 0 hides it.
            if ((evt.episodeNo > 0 && evt.episodeNo < MaxSeriesEpisode) ||
                (evt.seriesNo > 0 && evt.seriesNo < MaxSeriesEpisode))
            {
                _subtitle.Text = string.Format(GetString(Resource.String.EpgSeriesInfo), evt.seriesNo, evt.episodeNo);
            }
            else
            {
                _subtitle.Visibility = ViewStates.Gone;
            }

            // Get content images
            LoadShowImage();

            // Get badge
            if (ThemeFlags.Showcase == ChosenTheme)
            {
                LoadShowBadge();
            }
        }

        /// <summary>
        /// Reads _itemDetail directly, so it must have been loaded first. All three episode lists
        /// are filtered against one captured time: other episodes not yet finished, in ascending
        /// start order; previous episodes already finished, newest first; and repeats not yet
        /// finished, in ascending order. Each section header is hidden when its list is empty.
        /// </summary>
        private void UpdateExtendedUi(bool shouldUpdateIcons = true)
        {
            var now = DateTime.UtcNow;
            _itemTransmissionFinished = Event != null && Event.IsFinished(now);
            UpdateRecord();

            if (EventDetail.guidance)
            {
                _iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_guidance));
            }

            SetupDescription();

            List<Event> episodes = null;
            // The same variable is reused for each of the three section header views.
            var otherEpisodes = _root.FindViewById(Resource.Id.layoutOther);
            if (_itemDetail.otherEpisodes != null)
            {
                episodes = _itemDetail.otherEpisodes.@event
                    .Where(e => !e.IsFinished(now))
                    .OrderBy(e => e.startTime)
                    .ToList();
            }

            if (episodes == null || episodes.Count == 0)
            {
                otherEpisodes.Visibility = ViewStates.Gone;
            }
            else
            {
                var adapter = new Brirolin.Droid.Adapters.OtherEpisodesAdapter(Activity, episodes, _channelList);
                adapter.HighlightColour = _highlightColour;
                AdapterIntoLinearLayout(adapter, _otherEpisodes);
                otherEpisodes.Visibility = ViewStates.Visible;
            }

            List<Event> previousEpisodes = null;
            otherEpisodes = _root.FindViewById(Resource.Id.layoutPreviousTitle);
            if (_itemDetail.otherEpisodes != null)
            {
                previousEpisodes = _itemDetail.otherEpisodes.@event
                    .Where(e => e.IsFinished(now))
                    .OrderByDescending(e => e.startTime)
                    .ToList();
            }

            if (previousEpisodes == null || previousEpisodes.Count == 0)
            {
                otherEpisodes.Visibility = ViewStates.Gone;
            }
            else
            {
                var adapter =
                    new OtherEpisodesAdapter(Activity, previousEpisodes, _channelList) { HighlightColour = _highlightColour };
                AdapterIntoLinearLayout(adapter, _previousEpisodes);
                otherEpisodes.Visibility = ViewStates.Visible;
            }

            List<Event> reairEpisodes = null;
            otherEpisodes = _root.FindViewById(Resource.Id.layoutShowingAgainTitle);
            if (_itemDetail.showingAgain != null)
            {
                reairEpisodes = _itemDetail.showingAgain.@event
                    .Where(e => !e.IsFinished(now))
                    .OrderBy(e => e.startTime)
                    .ToList();
            }

            if (reairEpisodes == null || reairEpisodes.Count == 0)
            {
                otherEpisodes.Visibility = ViewStates.Gone;
            }
            else
            {
                var adapter =
                    new Brirolin.Droid.Adapters.OtherEpisodesAdapter(Activity, reairEpisodes, _channelList)
                    { HighlightColour = _highlightColour };
                AdapterIntoLinearLayout(adapter, _showingAgain);
                otherEpisodes.Visibility = ViewStates.Visible;
            }

            // Get content images
            LoadShowImage();

            // Must come after image load in case update to ChosenTheme
            if (shouldUpdateIcons)
            {
                SetupEventIcons(_iconHolder);
            }

            _description.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Inflates every adapter row straight into the layout instead of using a list view, and
        /// tags each row with its event, service and local ids for the shared click listener.
        /// Existing children are removed first, so repeated calls do not duplicate rows.
        /// </summary>
        private void AdapterIntoLinearLayout(Brirolin.Droid.Adapters.OtherEpisodesAdapter adapter, LinearLayout layout)
        {
            var count = adapter.Count;
            var eventClick = new OtherEpisodesClickListener(this);

            layout.RemoveAllViews();

            for (var i = 0; i < count; i++)
            {
                var view = adapter.GetView(i, null, layout);
                var episode = adapter[i];
                view.SetTag(Resource.String.TagTransientEventId, episode.evtId);
                view.SetTag(Resource.String.TagTransientServiceId, episode.svcId);
                view.SetTag(Resource.String.TagLocalId, episode.localId);

                if (ChosenTheme == ThemeFlags.Showcase)
                {
                    view.SetOnClickListener(eventClick);
                }
                else
                {
                    view.SetOnClickListener(eventClick);
                }

                layout.AddView(view);
            }
        }

        /// <summary>
        /// Opens the tapped episode in a new zoom activity with the same theme and title, using the
        /// ids stored as view tags.
        /// </summary>
        private class OtherEpisodesClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly ZoomFragment _fragment;

            public OtherEpisodesClickListener(ZoomFragment fragment)
            {
                _fragment = fragment;
            }

            public void OnClick(View v)
            {
                // The explicit conversions rely on the tag values set in AdapterIntoLinearLayout;
                // a row without them would fail here.
                var serviceId = (int) v.GetTag(Resource.String.TagTransientServiceId);
                var eventId = (int) v.GetTag(Resource.String.TagTransientEventId);
                var localId = (string) v.GetTag(Resource.String.TagLocalId);

                var intent = new Intent(_fragment.Activity, typeof(ZoomActivity));
                intent.PutExtra("themeId", _fragment.ThemeId);
                intent.PutExtra("titleId", _fragment._titleId);
                intent.PutExtra("eventId", eventId);
                intent.PutExtra("serviceId", serviceId);
                intent.PutExtra("localId", localId);

                _fragment.StartActivity(intent);
            }
        }

        /// <summary>
        /// Clears the holder, then adds one icon per flag set on Event in a fixed order, ending
        /// with a certificate icon when the genre equals "film" ignoring case. OnMoreInfoClicked
        /// uses it for the dialog's icon row as well.
        /// </summary>
        private void SetupEventIcons(LinearLayout iconHolder)
        {
            var evt = Event;
            if (evt == null)
            {
                return;
            }

            iconHolder.RemoveAllViews();

            if (evt.ondemand)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_catchup));
            }

            if (evt.hd)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_hd));
            }

            if (evt.hdlinkage)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_hdlinkage));
            }

            if (evt.subtitle)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_subtitles));
            }

            if (evt.signed)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_signed));
            }

            if (evt.series)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_seriesrestriction));
            }

            if (evt.ssound)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_ssound));
            }

            if (evt.sc)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.zoom_icon_screstriction));
            }

            if (evt.pay)
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.cost_money_logo));
            }

            if (GenreFilm.Equals(evt.genre, StringComparison.InvariantCultureIgnoreCase))
            {
                iconHolder.AddView(LoadIcon(Resource.Drawable.certificate_logo));
            }
        }

        /// <summary>
        /// Sizes are in dp scaled by display density: at density 3.0 each icon is 84 by 84 pixels
        /// with a 24 pixel right margin. The int casts drop any fractional pixel.
        /// </summary>
        private ImageView LoadIcon(int resId)
        {
            var icon = new ImageView(Activity);
            icon.SetImageResource(resId);
            var p = new LinearLayout.LayoutParams(
                ViewGroup.LayoutParams.WrapContent,
                ViewGroup.LayoutParams.WrapContent)
            {
                RightMargin = (int) (Resources.DisplayMetrics.Density * EventIconPadding),
                Width = (int) (Resources.DisplayMetrics.Density * 28),
                Height = (int) (Resources.DisplayMetrics.Density * 28)
            };
            icon.LayoutParameters = p;

            return icon;
        }

        /// <summary>
        /// Builds the description as spannable text and enables link movement so a clickable span
        /// can receive taps. In the Showcase theme the showcase description is used, and if reading
        /// it throws, the event description is used instead; a null event description is replaced
        /// with an empty string on the event itself.
        /// </summary>
        private void SetupDescription()
        {
            _description.MovementMethod = LinkMovementMethod.Instance;
            
            var spanBuilder = new SpannableStringBuilder();

            var shortDescriptionJustification = false;
            
            if (ChosenTheme == ThemeFlags.Showcase)
            {
                try
                {
                    spanBuilder.Append(_showcaseEvent.sc_description ?? string.Empty);
                    if (_showcaseEvent.sc_longDescription != null)
                    {
                        shortDescriptionJustification = false;
                    }
                }
                catch (Exception)
                {
                    var evt = Event;
                    if (evt.description == null)
                    {
                        evt.description = string.Empty;
                    }
                    spanBuilder.Append(evt.description);
                    if (_itemDetail?.longDescription != null)
                    {
                        shortDescriptionJustification = false;
                    }
                }
            }
            else
            {
                var evt = Event;
                if (evt.description == null)
                {
                    evt.description = string.Empty;
                }
                spanBuilder.Append(evt.description);
                if (_itemDetail?.longDescription != null)
                {
                    shortDescriptionJustification = false;
                }
            }

            spanBuilder.Append(" ");

            // The label gets a click span that opens OnMoreInfoClicked and a highlight-colour
            // span, both covering its whole length.
            var span = new SpannableString(GetString(Resource.String.EpgMoreInfo).Replace(' ', Nbsp));
            var click = new Zoom.ZoomFragment.ClickSpan(OnMoreInfoClicked);
            span.SetSpan(click, 0, span.Length(), SpanTypes.ExclusiveExclusive);

            var color = new ForegroundColorSpan(_highlightColour);
            span.SetSpan(color, 0, span.Length(), SpanTypes.ExclusiveExclusive);
            
            if (shortDescriptionJustification)
            {
                spanBuilder.Append(span);
            }

            _description.SetText(spanBuilder, TextView.BufferType.Spannable);
        }

        /// <summary>
        /// Shows a dialog with the long description, time, title, icons and channel logo. Showcase
        /// uses the showcase entry; otherwise Event supplies the time and title, and _itemDetail
        /// the long text and icons. Without detail the dialog opens before the subtitle and
        /// guidance are set.
        /// </summary>
        private void OnMoreInfoClicked()
        {
            Log.Info("Zoom", "more info clicked");
            
            var dialog = new Dialog(Activity, Android.Resource.Style.ThemeHoloDialogNoActionBar);
            dialog.SetContentView(Resource.Layout.frag_zoom_more_info);
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);

            var channelLogo = dialog.FindViewById<ImageView>(Resource.Id.imageChannel);
            var time = dialog.FindViewById<TextView>(Resource.Id.textProgrammeTime);
            var title = dialog.FindViewById<TextView>(Resource.Id.textProgrammeTitle);
            var subtitle = dialog.FindViewById<TextView>(Resource.Id.textProgrammeSubtitle);
            var description = dialog.FindViewById<TextView>(Resource.Id.textProgrammeDescription);
            var textGuidance = dialog.FindViewById<TextView>(Resource.Id.textMoreDiagGuidance);
            var icons = dialog.FindViewById<LinearLayout>(Resource.Id.iconHolder);

            if (ChosenTheme == ThemeFlags.Showcase && _showcaseEvent != null)
            {
                _showcaseEvent.UpdateBroadcastTime(time);
                description.Text = _showcaseEvent.sc_longDescription;
                SetupEventIcons(icons);
                title.Text = _showcaseEvent.sc_title;
            }
            else
            {
                Event.UpdateBroadcastTime(time);
                title.Text = Event?.name;
                if (_itemDetail != null)
                {
                    description.Text = _itemDetail.longDescription;
                    SetupEventIcons(icons);
                }
            }

            LoadChannelLogo(channelLogo);

            time.SetTextColor(_highlightColour);

            if (_itemDetail == null)
            {
                dialog.Show();
                return;
            }

            // Unlike the page header, the dialog needs both series and episode numbers above zero
            // and has no upper bound, so episode 3 of series 0 shows no subtitle here.
            if (_itemDetail.episodeNo > 0 && _itemDetail.seriesNo > 0)
            {
                subtitle.Text = string.Format(GetString(Resource.String.EpgSeriesInfo), _itemDetail.seriesNo, _itemDetail.episodeNo);
            }
            else
            {
                subtitle.Visibility = ViewStates.Gone;
            }

            if (_itemDetail.guidance)
            {
                textGuidance.Text = _itemDetail.guidanceText;
            }
            else
            {
                textGuidance.Visibility = ViewStates.Gone;
            }

            dialog.Show();
        }

        /// <summary>
        /// Runs on the UI thread from the timer message and after the first draw. With a duration
        /// of 60 and a progress of 30 the bar shows 30; a progress of 0 or 60 hides it (Invisible
        /// keeps its space). While the event is not yet marked finished, each tick that hides the
        /// bar checks again.
        /// </summary>
        private void UpdateProgress()
        {
            var evt = Event;
            if (evt == null || !IsFragmentActive())
            {
                return;
            }

            var now = DateTime.UtcNow;
            var progress = evt.Progress(now);
            if (progress > 0 && progress < evt.duration)
            {
                _progress.Progress = progress;
                _progress.Visibility = ViewStates.Visible;
            }
            else
            {
                _progress.Visibility = ViewStates.Invisible;

                if (!_itemTransmissionFinished)
                {
                    _itemTransmissionFinished = evt.IsFinished(now);
                    UpdateRecord();

                    if (_itemTransmissionFinished)
                    {
                        // Need to call update recording state to handle any recordings that failed to start
                        // when the event is first displayed but were ongoing
                        UpdateRecordingState().DoNotAwait();
                    }
                }
            }

            evt.UpdateBroadcastTime(_time);
        }

        /// <summary>
        /// Routes the progress update through RunOnUiThread because it touches views, and only
        /// while the fragment is active.
        /// </summary>
        protected virtual void OnShortIntervalElapsed()
        {
            if (IsFragmentActive())
            {
                Activity.RunOnUiThread(UpdateProgress);
            }
        }

        /// <summary>
        /// Public so the more-info dialog can reuse it. With no channel loaded, the given view is
        /// left as it is.
        /// </summary>
        public void LoadChannelLogo(ImageView channelLogo)
        {
            if (_channel != null)
            {
                ImageLoader.Instance.DisplayImage(_imageManager.GetUrlForCache(_channel.logourl, ImageType.Channel, true, false), channelLogo);
            }
        }

        /// <summary>
        /// Needs the measured width of the view. At width 0 it registers a one-shot global-layout
        /// listener and returns, so the load happens after layout.
        /// </summary>
        private void LoadShowImage()
        {
            var width = _programmeImage.Width;
            if (width == 0)
            {
                _programmeImage.ViewTreeObserver.GlobalLayout += ImageViewLayoutObserver;
                _imageLoadFailed = true;
                Log.Debug("LoadShowImage", "View not measured, skipping image load");
                return;
            }

            // With aspect
            var height = (int) ((double) width*9/16);
            // 16:9 height from the width: 1080 pixels gives 607.5, which the int cast truncates to
            // 607.
            _programmeImage.LayoutParameters.Height = height;

            string url;
            string imageId;
            if (ChosenTheme == Brirolin.Droid.Enums.ThemeFlags.Showcase)
            {
                // Showcase falls back to the overview's image when the showcase entry or its image
                // is missing.
                imageId = _showcaseEvent == null || String.IsNullOrEmpty(_showcaseEvent.sc_image) ? _item.image : _showcaseEvent.sc_image;
                url = _imageManager.GetUrlForCache(imageId, ImageType.Programme, false, isFullScreenImage: true);
            }
            else
            {
                imageId = _itemDetail?.image ?? _item?.image;

                Log.Debug("LoadShowImage", $"EventDetail image path {_itemDetail?.image}");
                Log.Debug("LoadShowImage", $"Event image path {_item?.image}");

                if (string.IsNullOrEmpty(imageId))
                {
                    _imageLoadFailed = true;
                    _programmeImage.SetImageResource(_placeholderImageId);
                    Log.Debug("LoadShowImage", "No image path found to use");
                    return;
                }

                url = _imageManager.GetUrlForCache(imageId, ImageType.Programme, false, false);
            }

            Log.Debug("LoadShowImage", $"Loading image: {url}");
            _imageLoadFailed = false;

            // Offline, the first URL is used only if that exact image is already in the disk
            // cache; otherwise the variant requested with the third flag set is loaded. Online,
            // that variant is always requested, and the first URL is handed to the listener.
            if (!CrossConnectivity.Current.IsConnected)
            {
                var imageFile = DiskCacheUtils.FindInCache(url, ImageLoader.Instance.DiskCache);
                if (imageFile == null)
                {
                    url = _imageManager.GetUrlForCache(imageId, ImageType.Programme, true, GetTheme() == Brirolin.Droid.Utilities.CynotixTheme.Showcase);
                }

                ImageLoader.Instance.DisplayImage(url, _programmeImage, new MySimpleImageLoadingListener(GetTheme(), null));
            }
            else
            {
                var fullImg = _imageManager.GetUrlForCache(imageId, ImageType.Programme, true, GetTheme() == Brirolin.Droid.Utilities.CynotixTheme.Showcase);
                ImageLoader.Instance.DisplayImage(fullImg, _programmeImage, new MySimpleImageLoadingListener(GetTheme(), url));
            }
        }

        /// <summary>
        /// Maps ChosenTheme to the theme value the image listener and URL choice use, with TV guide
        /// for any unknown value.
        /// </summary>
        private Brirolin.Droid.Utilities.CynotixTheme GetTheme()
        {
            if (ChosenTheme == Brirolin.Droid.Enums.ThemeFlags.Showcase)
            {
                return Brirolin.Droid.Utilities.CynotixTheme.Showcase;
            }
            if (ChosenTheme == Brirolin.Droid.Enums.ThemeFlags.TvGuide)
            {
                return Brirolin.Droid.Utilities.CynotixTheme.TvGuide;
            }
            if (ChosenTheme == Brirolin.Droid.Enums.ThemeFlags.Search)
            {
                return Brirolin.Droid.Utilities.CynotixTheme.Search;
            }
            if (ChosenTheme == Brirolin.Droid.Enums.ThemeFlags.SavedItems)
            {
                return Brirolin.Droid.Utilities.CynotixTheme.MyTv;
            }

            // Should never happen
            return Brirolin.Droid.Utilities.CynotixTheme.TvGuide;
        }

        /// <summary>
        /// Unsubscribes first, so each registration runs at most once; LoadShowImage registers
        /// again if the width is still zero.
        /// </summary>
        private void ImageViewLayoutObserver(object sender, EventArgs e)
        {
            _programmeImage.ViewTreeObserver.GlobalLayout -= ImageViewLayoutObserver;
            
            // only fires if image measured with zero width
            if (_imageLoadFailed)
            {
                var newWidth = _programmeImage.Width;
                Log.Debug("LoadShowImage", $"view's width = {newWidth}");
                LoadShowImage();
            }
        }

        /// <summary>
        /// Only showcase entries with a pick flag get a badge. The width is the full screen width
        /// in portrait and half of it in landscape, so a 1920 pixel landscape screen gives 960 by
        /// 540, and those sizes go into the download URL.
        /// </summary>
        private void LoadShowBadge()
        {
            if (_showcaseEvent == null || string.IsNullOrEmpty(_showcaseEvent.pick_flag))
            {
                return;
            }

            // With aspect
            int width;
            var orientation = Resources.Configuration.Orientation;
            if (orientation == Android.Content.Res.Orientation.Landscape)
            {
                width = Resources.DisplayMetrics.WidthPixels/2;
            }
            else
            {
                width = Resources.DisplayMetrics.WidthPixels;
            }
            
            var height = (int) ((double) width*9/16);
            _programmeBadge.LayoutParameters.Height = height;

            if (!string.IsNullOrEmpty(_showcaseEvent.pick_flag))
            {
                var url = _imageManager.DownloadUrl(_showcaseEvent.pick_flag, width, height, 1);
                ImageLoader.Instance.DisplayImage(url, _programmeBadge, _imageOptions);
            }
        }

        /// <summary>
        /// PLANNED uses the cancel texts; every other state that reaches here uses the delete
        /// texts. OK starts SendDeleteRequest without awaiting it, and a RuntimeException from
        /// showing the dialog is ignored.
        /// </summary>
        private void ShowCancelRecordingPrompt()
        {
            var isPlanned = (_recordingState == RecordingState.PLANNED);

            var dialog = new CustomAlertDialog(Activity, GetDialogTheme());
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);

            var title = isPlanned ? Resource.String.CancelRecordTitle : Resource.String.DeleteRecordTitle;
            dialog.SetTitle(title);

            var message = isPlanned ? Resource.String.CancelRecordMessage : Resource.String.DeleteRecordMessage;
            dialog.SetMessage(message);
            
            dialog.SetNegativeButton(Android.Resource.String.Cancel, (o, e) =>
            {
                dialog.Dismiss();
            });

            dialog.SetPositiveButton(Android.Resource.String.Ok, (o, e) =>
            {
                dialog.Dismiss();

                SendDeleteRequest();
            });

            try
            {
                dialog.Show();
            }
            catch (Java.Lang.RuntimeException) { }
        }

        /// <summary>
        /// Looks up the recorded entry first and then the planned one; which of the two is found
        /// decides whether the analytics label says Cancel or Delete.
        /// </summary>
        private async Task SendDeleteRequest()
        {
            _parent.ShowLoading(LocalId);

            var isPlanned = false;
            var rpData = await _recordingManager.GetRecorded(LocalId);
            if (rpData == null)
            {
                rpData = await _recordingManager.GetPlanned(LocalId);
                isPlanned = true;
            }

            if (rpData == null)
            {
                return;
            }

            await _recordingManager.RequestDelete(rpData);

            var rcActive = false;
            var wifi = false;
            var connManager = (ConnectivityManager)Context.GetSystemService(Context.ConnectivityService);
            var networkInfo = connManager.ActiveNetworkInfo;

            // RC is reported only when connected and the default device is active; otherwise the
            // network type picks Wifi or Mobile, and with no network the label is always Mobile.
            // Example: planned, on Wi-Fi, device inactive gives "Cancel: Wifi - No RC".
            var isNetworkConnected = networkInfo?.IsConnected ?? false;
            if (isNetworkConnected)
            {
                wifi = ConnectivityType.Wifi == networkInfo.Type;
                rcActive = _remoteControlManager.IsDefaultDeviceActive;
            }

            string message;
            if (isPlanned)
            {
                if (rcActive)
                {
                    message = "Cancel: Wifi - RC";
                }
                else
                {
                    message = wifi ? "Cancel: Wifi - No RC" : "Cancel: Mobile";
                }
            }
            else
            {
                if (rcActive)
                {
                    message = "Delete: Wifi - RC";
                }
                else
                {
                    message = wifi ? "Delete: Wifi - No RC" : "Delete: Mobile";
                }
            }

            Analytics.SendEvent("Remote Management", message, Event.name);

            if (!IsFragmentActive())
            {
                return;
            }
            
            _parent.HideLoading(LocalId);
            // After a delete request the activity closes with its exit transition.
            Activity.SupportFinishAfterTransition();
        }

        /// <summary>
        /// Record path for RecordingState.NONE. Without the helper (no valid detail) it reports
        /// that recording is unavailable. Otherwise it requires login and pairing, then either
        /// shows the default-box warning or goes straight to the clash check. A
        /// NullReferenceException anywhere here ends in the unavailable dialog.
        /// </summary>
        private async Task SetRecording()
        {
            try
            {
                if (_remoteRecordHelper == null)
                {
                    ShowRemoteRecordUnavailable(Resource.String.RemoteRecordUnavailableTitle, Resource.String.RemoteRecordUnavailableText);
                    return;
                }

                var isLoggedIn = DoLoginAndPairedCheckBeforeRecordRequest();

                if (!isLoggedIn)
                {
                    return;
                }

                // Only display a warning prompt to the user once this session
                if (!_recordToDefaultBoxWarningDisplayed && !IsLocalBoxDefaultPaired())
                {
                    ShowRemoteRecordToDefaultBox();
                    _recordToDefaultBoxWarningDisplayed = true;
                }
                else
                {
                    PerformClashCheck();
                }
            }
            catch (NullReferenceException)
            {
                ShowRemoteRecordUnavailable(Resource.String.RemoteRecordUnavailableTitle, Resource.String.RemoteRecordUnavailableText);
            }
        }

        /// <summary>
        /// Starts the login screen when signed out, or the same screen in pairing mode when signed
        /// in but unpaired, and returns false so the caller stops. OnActivityResult resumes the
        /// record tap after a successful result.
        /// </summary>
        private bool DoLoginAndPairedCheckBeforeRecordRequest()
        {
            if (!Jump.IsLoggedIn())
            {
                var intent = ZoomLoginActivity.CreateStartIntent(Activity, ThemeId, _titleId);

                StartActivityForResult(intent, LoginPairRequestCode);
                return false;
            }

            if (!_pairingManager.IsPaired)
            {
                var intent = ZoomLoginActivity.CreateStartIntent(Activity, ThemeId, _titleId, true);

                StartActivityForResult(intent, LoginPairRequestCode);
                return false;
            }

            return true;
        }

        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            // Request a record if user successfully logged in / paired
            if (requestCode == LoginPairRequestCode)
            {
                // A successful result replays the record tap, which checks login and pairing
                // again; any other result ends quietly.
                if (resultCode == (int) Android.App.Result.Ok)
                {
                    IconRecordOnClick(this, null);
                }

                return;
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// True when no default remote device is chosen. Otherwise the app must be paired and the
        /// paired device id must equal the default device id exactly (ordinal comparison).
        /// </summary>
        private bool IsLocalBoxDefaultPaired()
        {
            if (_remoteControlManager.DefaultDeviceId == null)
            {
                return true;
            }

            return _pairingManager.IsPaired &&
                   string.Equals(_remoteControlManager.DefaultDeviceId, _pairingManager.DefaultPairedDeviceId,
                       StringComparison.Ordinal);
        }

        /// <summary>
        /// A clash opens the helper's clash dialog. Without a clash, the record icon is disabled to
        /// stop repeated taps and the record prompt opens; the helper's callbacks later repaint the
        /// icon through UpdateRecord.
        /// </summary>
        private async void PerformClashCheck()
        {
            try
            {
                var result = await _recordingManager.EventClashesWithPlanned(_itemDetail);

                if (result.HasClash)
                {
                    _remoteRecordHelper.DisplayRecordingClashDialog(result);
                }
                else
                {
                    _iconRecord.Enabled = false;
                    _remoteRecordHelper.DisplayRecordPromptDialog();
                }
            }
            catch (NullReferenceException)
            {
                ShowRemoteRecordUnavailable(Resource.String.RemoteRecordUnavailableTitle, Resource.String.RemoteRecordUnavailableText);
            }
        }

        private bool IsLocalBoxInSameRegionAsPaired()
        {
            var manager = Settings.RegionManager;
            var localBox = manager.LocalBox;
            var pairedBox = manager.PairedBox;

            return localBox == null || pairedBox.IsMatchingRegion(localBox);
        }
        
        /// <summary>
        /// Counts a recording failure for the rate-app service before showing a dialog whose only
        /// button is Cancel.
        /// </summary>
        private void ShowRemoteRecordUnavailable(int title, int text)
        {
            TrackRecordingFailure();

            var dialog = new CustomAlertDialog(Activity, GetDialogTheme());
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);

            dialog.SetTitle(title);
            dialog.SetMessage(text);

            dialog.SetNegativeButton(Android.Resource.String.Cancel, (o, e) => { dialog.Dismiss(); });

            dialog.Show();
        }

        /// <summary>
        /// OK continues to the clash check; Cancel abandons this attempt, and since the static flag
        /// is already set by then, the warning does not appear again.
        /// </summary>
        private void ShowRemoteRecordToDefaultBox()
        {
            var dialog = new CustomAlertDialog(Activity, GetDialogTheme());
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);

            dialog.SetTitle(Resource.String.RecordingWarningTitle);
            dialog.SetMessage(Resource.String.RecordingWarningText);

            dialog.SetNegativeButton(Android.Resource.String.Cancel, (o, se) =>
            {
                dialog.Dismiss();
            });

            dialog.SetPositiveButton(Android.Resource.String.Ok, (o, se) =>
            {
                PerformClashCheck();
                dialog.Dismiss();
            });

            dialog.Show();
        }

        /// <summary>
        /// The new state applies only when the recording is on the channel this page shows; the
        /// icon is repainted either way, then RateAppDialog may prompt.
        /// </summary>
        public void OnSetRecordingSuccess(RecordingState state, int channelId)
        {
            if (!IsFragmentActive())
            {
                return;
            }

            if (Channel != null && channelId == Channel.channelid)
            {
                _recordingState = state;
            }

            UpdateRecord();

            RateAppDialog.DisplayIfRequired(Activity);
        }

        /// <summary>
        /// Failure resets the state to NONE so the icon offers recording again.
        /// </summary>
        public void OnSetRecordingFailure()
        {
            TrackRecordingFailure();

            if (!IsFragmentActive())
            {
                return;
            }

            _recordingState = RecordingState.NONE;
            UpdateRecord();
        }

        /// <summary>
        /// Called when the helper's dialog closes, so an icon disabled in PerformClashCheck is
        /// evaluated again.
        /// </summary>
        public void OnHelperDismiss() {
            if (IsFragmentActive()) {
                UpdateRecord();
            }
        }

        /// <summary>
        /// Picks the highlight colour and placeholder for each theme; Showcase and Search also
        /// replace the progress drawable, and unknown themes get the TV guide values. It must run
        /// after SetupContents because it writes to _progress, _time and _onDemandInfo.
        /// </summary>
        private void SetupThemeColors(int theme)
        {
            int highlightColour;
            if (theme == ThemeFlags.Showcase)
            {
                highlightColour = Resource.Color.showcase_grey;
                _placeholderImageId = Resource.Drawable.placeholder_showcase;
                // Tint Progress Bar
                _progress.ProgressDrawable = ImageUtilites.GetDrawable(Context, Resource.Drawable.seekbar_showcase);
            }
            else if (theme == ThemeFlags.TvGuide)
            {
                highlightColour = Resource.Color.tvGuideDarkBlue;
                _placeholderImageId = Resource.Drawable.placeholder_tvguide;
            }
            else if (theme == ThemeFlags.Search)
            {
                highlightColour = Resource.Color.searchBlue;
                _placeholderImageId = Resource.Drawable.placeholder_search;
                // Tint Progress Bar
                _progress.ProgressDrawable = ImageUtilites.GetDrawable(Context, Resource.Drawable.seekbar_search);
            }
            else if (theme == ThemeFlags.SavedItems)
            {
                highlightColour = Resource.Color.myTvDarkBlue;
                _placeholderImageId = Resource.Drawable.placeholder_mytv;
            }
            else
            {
                highlightColour = Resource.Color.tvGuideDarkBlue;
                _placeholderImageId = Resource.Drawable.placeholder_tvguide;
            }

            _highlightColour = ImageUtilites.GetColor(Context, highlightColour);
            _time.SetTextColor(_highlightColour);
            _onDemandInfo.SetTextColor(_highlightColour);
        }

        /// <summary>
        /// Dialog style for ChosenTheme, defaulting to the TV guide style; it is also passed as a
        /// delegate to the record helper.
        /// </summary>
        private int GetDialogTheme()
        {
            if (ChosenTheme == ThemeFlags.Showcase)
            {
                return Resource.Style.ShowcaseThemeDialog;
            }
            if (ChosenTheme == ThemeFlags.TvGuide)
            {
                return Resource.Style.TvGuideThemeDialog;
            }
            if (ChosenTheme == ThemeFlags.Search)
            {
                return Resource.Style.SearchThemeDialog;
            }
            if (ChosenTheme == ThemeFlags.SavedItems)
            {
                return Resource.Style.MyTvThemeDialog;
            }

            return Resource.Style.TvGuideThemeDialog;
        }

        /// <summary>
        /// The record click handler is attached only when recording is enabled in the build, so
        /// otherwise tapping the record button does nothing.
        /// </summary>
        private void SetupIcons()
        {
            // Set initial states
            _iconWatchOnDevice.Click += IconWatchOnDeviceOnClick;
            _iconSetReminder.Click += IconSetReminderOnClick;
            _iconWatchOnTv.Click += IconWatchOnTvOnClick;
            _iconHelp.Click += IconHelpOnClick;
            _coachClose.Click += CoachCloseOnClick;
            if (RecordGloballyEnabled)
            {
                _iconRecord.Click += IconRecordOnClick;
            }

            UpdateIcons();
        }

        /// <summary>
        /// Read on every use, so each repaint reflects the current connection.
        /// </summary>
        private bool IsConnected => CrossConnectivity.Current.IsConnected;

        /// <summary>
        /// Repaints the four action icons, then shows the help icon only when at least one of the
        /// others is not Gone.
        /// </summary>
        private void UpdateIcons()
        {
            UpdateReminder();
            UpdateWatchOnTv();
            UpdateWatchOnDevice();
            UpdateRecord();

            var allAboutInfoIsGone = Icons
                .Where(i => i != _iconHelp)
                .All(i => i.Visibility == ViewStates.Gone);

            _iconHelp.Visibility = allAboutInfoIsGone
                ? ViewStates.Gone
                : ViewStates.Visible;
        }

        // Coachmark dismiss
        private void CoachCloseOnClick(object sender, EventArgs eventArgs)
        {
            // Leaving coachmark mode deselects every icon and repaints them all, restoring the
            // states that were skipped while the overlay was up.
            _coachLayout.Visibility = ViewStates.Gone;

            IconSelected();
            UpdateIcons();
        }

        // Record
        private void IconRecordOnClick(object sender, EventArgs eventArgs)
        {
            // In coachmark mode a tap only explains the icon. Otherwise NONE starts the record
            // flow, SETTING shows a snackbar when the host is a BaseActivityOld, and every other
            // state asks to cancel or delete.
            if (CoachmarksVisible)
            {
                IconSelected(_iconRecord);
                SetCoachMessage(Resource.String.CoachRecordTitle, Resource.String.CoachRecordMessage);
            }
            else
            {
                switch (_recordingState)
                {
                    case RecordingState.NONE:
                        SetRecording();
                        break;
                    case RecordingState.SETTING:
                        if (Activity is BaseActivityOld activity)
                        {
                            activity.ShowSnackBar(Resource.String.RecordingEventSettingDetail);
                        }

                        break;
                    default:
                        ShowCancelRecordingPrompt();
                        break;
                }
            }
        }

        // Watch on TV
        private async void IconWatchOnTvOnClick(object sender, EventArgs eventArgs)
        {
            // Three cases: a recorded saved item plays on the box only when the local box is the
            // default paired one, then the remote control screen opens; a live event tunes the box
            // to the service id; a finished event with a real start time plays on demand.
            // Analytics is sent only when one of them sets an action, and any exception ends the
            // handler without a message.
            try
            {
                if (Event == null)
                {
                    return;
                }

                if (CoachmarksVisible)
                {
                    IconSelected(_iconWatchOnTv);
                    SetCoachMessage(Resource.String.CoachWatchOnTvTitle, Resource.String.CoachWatchOnTvMessage);
                    return;
                }

                string action = null;

                if (ThemeFlags.SavedItems == ChosenTheme && RecordingState.RECORDED == _recordingState)
                {
                    if (IsLocalBoxDefaultPaired())
                    {
                        action = "Watch On TV - Recorded";

                        var rpData = await _recordingManager.GetRecorded(LocalId);
                        if (rpData == null)
                        {
                            return;
                        }

                        var command = ServiceLocator.Container.Resolve<IRcPlayRecordingCommand>();
                        await command.ExecuteAsync(rpData.Index);

                        Activity.StartActivity(typeof(RemoteControlActivity));
                    }
                    else
                    {
                        if (Activity is BaseActivityOld activity)
                        {
                            activity.ShowSnackBar(Resource.String.OnTvRecordingPaired);
                        }
                    }
                }
                else if (Event.IsInProgress(DateTime.UtcNow))
                {
                    action = "Watch On TV - Live";

                    var command = ServiceLocator.Container.Resolve<IRcSetChannelCommand>();
                    command.ExecuteAsync(Event.svcId.ToString(CultureInfo.InvariantCulture));
                }
                else if (Event.IsFinished(DateTime.UtcNow) && !default(DateTime).Equals(Event.Start))
                {
                    action = "Watch On TV - On Demand";

                    var command = ServiceLocator.Container.Resolve<IRcWatchOnDemandCommand>();
                    command.Execute(EventDetail.tstv);
                    Activity.StartActivity(typeof(RemoteControlActivity));
                }

                if (string.IsNullOrEmpty(action))
                {
                    return;
                }

                var localId = (ChosenTheme == ThemeFlags.Showcase && _showcaseEvent != null)
                    ? _showcaseEvent.sc_title
                    : Event.name;

                Analytics.SendEvent("Remote Control", action, localId);
            }
            catch (Exception) { }
        }

        // Set Reminder
        private async void IconSetReminderOnClick(object sender, EventArgs eventArgs)
        {
            // Outside coachmark mode, an existing reminder is cancelled; otherwise a new one is
            // offered only when the event starts later than now plus the reminder service's
            // minimum wait.
            if (CoachmarksVisible)
            {
                IconSelected(_iconSetReminder);
                SetCoachMessage(Resource.String.CoachSetReminderTitle, Resource.String.CoachSetReminderMessage);
            }
            else
            {
                var hasReminderSet = await _reminder.HasReminderSet(Event);
                if (hasReminderSet)
                {
                    await CancelReminder();
                }
                else if (Event.Start.ToUniversalTime() > DateTime.UtcNow.Add(_reminder.MinimumReminderWait()))
                {
                    PromptSetReminder();
                }
            }
        }

        // Watch on mobile
        private void IconWatchOnDeviceOnClick(object sender, EventArgs eventArgs)
        {
            // A link that no installed activity resolves leads to InstallOnDemandPlayer; one that
            // resolves is logged with its app id and launched in a new task. This coach message
            // also shows the "new" marker.
            if (CoachmarksVisible)
            {
                IconSelected(_iconWatchOnDevice);
                SetCoachMessage(Resource.String.CoachWatchOnDeviceTitle, Resource.String.CoachWatchOnDeviceMessage, true);
            }
            else
            {
                try
                {
                    var link = GetDeepLinkUri();
                    if (link == null)
                    {
                        return;
                    }

                    var intent = new Intent(Intent.ActionView);
                    intent.SetData(global::Android.Net.Uri.Parse(link));
                    intent.AddFlags(ActivityFlags.NewTask);

                    var activities = Context.PackageManager.ResolveActivity(intent, 0);
                    if (activities == null)
                    {
                        InstallOnDemandPlayer();
                    }
                    else
                    {
                        var appId = GetDeepLinkAppId();
                        Analytics.SendEvent("Deep Link", "Launch On Device", appId);

                        StartActivity(intent);
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("Zoom", $"Failed to launch deep link: {e.Message}");
                }
            }
        }

        // Show info
        private void IconHelpOnClick(object sender, EventArgs eventArgs)
        {
            // Enters coachmark mode: shows the overlay, selects the help icon and enables every
            // icon so each can be tapped for its explanation; UpdateIcons then repaints with the
            // coachmark branches active.
            _coachLayout.Visibility = ViewStates.Visible;

            IconSelected(_iconHelp);
            SetCoachMessage(Resource.String.CoachInfoTitle, Resource.String.CoachInfoMessage);


            foreach (var i in Icons)
            {
                i.Enabled = true;
            }

            UpdateIcons();
        }

        /// <summary>
        /// Selects the given icon and clears the selection on the rest; with no argument every icon
        /// is cleared.
        /// </summary>
        private void IconSelected(View icon = null)
        {
            if (icon != null)
            {
                icon.Selected = true;
            }
            foreach (var i in Icons.Where(i => icon != i))
            {
                i.Selected = false;
            }
        }

        /// <summary>
        /// The "new" marker uses Invisible rather than Gone, so it keeps its space in the layout.
        /// </summary>
        private void SetCoachMessage(int title, int message, bool showNew = false)
        {
            _coachTitle.SetText(title);
            _coachMessage.SetText(message);

            _coachNew.Visibility = showNew ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// The icon is visible when the event starts after now plus the minimum wait, or when a
        /// reminder exists and the event has not started. With a 5-minute wait, an event starting
        /// in 3 minutes keeps the icon only if a reminder is already set. SetupReminders runs
        /// first, so a repaired series reminder is counted.
        /// </summary>
        private async Task UpdateReminder()
        {
            // Do not update anything visible in 'coachmark mode', ignore as will be updated when coachmarks are dismissed
            if (CoachmarksVisible) return;

            if (Event == null)
            {
                _iconSetReminder.Visibility = ViewStates.Gone;
                return;
            }

            await SetupReminders();

            var hasReminderSet = await _reminder.HasReminderSet(Event);

            var startTime = Event.Start.ToUniversalTime();
            var now = DateTime.UtcNow;

            if (startTime > now.Add(_reminder.MinimumReminderWait()) ||
                (hasReminderSet && startTime > now))
            {
                _iconSetReminder.Visibility = ViewStates.Visible;
                _iconSetReminder.Enabled = true;
                _iconSetReminder.Selected = hasReminderSet;
            }
            else
            {
                _iconSetReminder.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Needs an event, a default remote device and a connection. The icon shows for a recorded
        /// saved item, for an event on air, or for a finished event whose detail has available
        /// on-demand media. The active image also needs the remote device to be active and, for
        /// saved items, the local box to be the default paired one.
        /// </summary>
        private async void UpdateWatchOnTv()
        {
            if (CoachmarksVisible)
            {
                if (_iconWatchOnTv.Visibility == ViewStates.Visible)
                {
                    _iconWatchOnTv.SetImageResource(Resource.Drawable.zoom_watch_on_tv_off);
                }

                return;
            }

            var hasDefaultDevice = _remoteControlManager.DefaultDeviceId != null;

            // Invalid event or internet access (no remote control support so cannot record), remove the icon
            if (Event == null || !hasDefaultDevice || !IsConnected)
            {
                _iconWatchOnTv.Visibility = ViewStates.Gone;
            }
            else
            {
                var now = DateTime.UtcNow;
                var item = EventDetail;
                var isSaved = ThemeFlags.SavedItems == ChosenTheme && RecordingState.RECORDED == _recordingState;

                if (isSaved
                    || Event.IsInProgress(now)
                    || (item != null && item.hasTstv && item.tstv != null && item.tstv.mediaAvailable && Event.IsFinished(now)))
                {
                    _iconWatchOnTv.Visibility = ViewStates.Visible;

                    var validSaved = !isSaved || IsLocalBoxDefaultPaired();
                    var rcActive = _remoteControlManager.IsDefaultDeviceActive;

                    var iconId = validSaved && rcActive
                        ? Resource.Drawable.zoom_icon_watchon_tv_active
                        : Resource.Drawable.zoom_icon_watchon_tv;

                    _iconWatchOnTv.SetImageResource(iconId);
                }
                else
                {
                    _iconWatchOnTv.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Visible whenever GetDeepLinkUri yields a link; while offline it stays visible but
        /// disabled. An exception while building the link hides the icon.
        /// </summary>
        private void UpdateWatchOnDevice()
        {
            if (!_featureToggles.IsEnabled("WatchOnDevice"))
            {
                _iconWatchOnDevice.Visibility = ViewStates.Gone;
                return;
            }

            // Do not update anything visible in 'coachmark mode', ignore as will be updated when coachmarks are dismissed
            if (CoachmarksVisible) return;

            try
            {
                var deepLinkUri = GetDeepLinkUri();

                _iconWatchOnDevice.Visibility = deepLinkUri != null
                    ? ViewStates.Visible
                    : ViewStates.Gone;

                if (!IsConnected)
                {
                    _iconWatchOnDevice.Enabled = false;
                    return;
                }

                _iconWatchOnDevice.Enabled = true;
            }
            catch (Exception e)
            {
                Log.Error("Zoom", "Failed to check deep link:");
                Log.Error("Zoom", e.ToString());

                _iconWatchOnDevice.Visibility = ViewStates.Gone;
            }
        }

        private void UpdateRecord()
        {
            if (!IsFragmentActive())
            {
                return;
            }

            // Disable icon if too late and was never
            // recorded, or if internet is not available
            if (!RecordGloballyEnabled || (_itemTransmissionFinished && _recordingState == RecordingState.NONE) || !IsConnected)
            {
                _iconRecord.Enabled = false;
                return;
            }

            // Do not update anything visible in 'coachmark mode', ignore as will be updated when coachmarks are dismissed
            if (CoachmarksVisible)
            {
                if (_iconRecord.Visibility == ViewStates.Visible)
                {
                    _iconRecord.SetImageResource(Resource.Drawable.zoom_record_off);
                }

                return;
            }

			// any recording state not in THIS list means show the record icon and let the user try to record
			var enabled = true;
            var selected = false;
            int iconId = Resource.Drawable.zoom_record_active;

            // SETTING is shown selected and enabled. RECORDING and PLANNED are selected and
            // enabled only until the event ends. RECORDED switches to the watch image, and NONE
            // uses the off image. No state is enabled until extended detail is loaded.
            switch (_recordingState)
            {
                case RecordingState.SETTING:
                    selected = true;
                    break;
                case RecordingState.RECORDING:
                    enabled = !_itemTransmissionFinished;
                    selected = true;
                    break;
                case RecordingState.PLANNED:
                    enabled = !_itemTransmissionFinished;
                    selected = true;
                    break;
                case RecordingState.RECORDED:
					iconId = Resource.Drawable.zoom_watch_on_tv;
					break;
				case RecordingState.NONE:
					iconId = Resource.Drawable.zoom_record_off;
					break;        
            }

            _iconRecord.Visibility = ViewStates.Visible;
            _iconRecord.Enabled = enabled && _itemDetailLoaded;
            _iconRecord.Selected = selected;
            _iconRecord.SetImageResource(iconId);
        }

        /// <summary>
        /// True only while the fragment is added, not being removed or detached, with a live
        /// activity that is not finishing; async paths check it after each await before touching
        /// views.
        /// </summary>
        public bool IsFragmentActive()
        {
            var isActive = IsAdded &&
                            !IsRemoving &&
                            !IsDetached &&
                            Activity != null &&
                            !Activity.IsFinishing &&
                            !_onDetachTriggered;

            return isActive;
        }

        /// <summary>
        /// Reports a failed event to the rate-app service; both recording failure paths call it.
        /// </summary>
        private static void TrackRecordingFailure()
        {
            var service = ServiceLocator.Container.Resolve<IRateAppService>();
            service.EventFailed();
        }
    }
}
