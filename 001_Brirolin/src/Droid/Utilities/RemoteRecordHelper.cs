/*
 * Runs the Android dialog sequence for a remote recording request: a prompt to record the episode
 * or the series, an optional HD/SD choice when the event has a counterpart showing, and then a
 * result dialog. A separate clash dialog can switch to a clash-free showing, or delete a clashing
 * recording and restart the prompt. The dialogs share state through fields: _recordseries is set
 * by the first prompt's buttons and read when the request is sent, _channel is filled by the
 * asynchronous channel lookup in LoadChannelLogo and reused by the record paths, and
 * _alternateEventToRecord replaces the original event for every later step. Every dialog is built
 * by CreateThemedDialog and is skipped when the host reports that its fragment is no longer
 * active. The host receives the processing state for the chosen channel and a notice on each
 * dialog dismissal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Widget;
using Com.Nostra13.Universalimageloader.Core;
using Fragment = Android.Support.V4.App.Fragment;
using Uri = Android.Net.Uri;

using Brirolin.Droid.Enums;
using Brirolin.Droid.Views;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Remote;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Utilities;
using System.Collections.Concurrent;
using Brirolin.Droid.Extensions;

namespace Brirolin.Droid.Utilities
{
    /// <summary>
    /// Remote record helper - can be used in parent controls that can't derive from
    /// the app's base classes.
    /// </summary>
    public class RemoteRecordHelper
    {
        /// <summary>
        /// DisplayRecordResponseDialog treats this code as success; any other RecordReport.Code
        /// shows the failure text.
        /// </summary>
        const int ResponseCodeSuccess = 0;
        /// <summary>
        /// Logo size in density-independent units; LoadChannelLogo multiplies both by the screen
        /// density, so 72 becomes 144 pixels at density 2.0.
        /// </summary>
        const int LogoBaseWidth = 72;
        const int LogoBaseHeight = 72;
        const int ResizeMode = 2;
        /// <summary>
        /// Filled with image path, width, height, ResizeMode and the channel's LogoUrl; the LogoUrl
        /// follows ResizeMode directly, so path "p", 108 by 108 and LogoUrl "/a.png" give
        /// "p/108x108-2/a.png".
        /// </summary>
        const string ImgUrlFormat = "{0}/{1}x{2}-{3}{4}";
        const int RemoteRecordTimeoutMs = 30 * 1000;
        const int ContactServerFreqency = 10 * 1000;

        // Dependencies
        readonly int _eventTheme;
        /// <summary>
        /// Supplies the connection flag, string and colour resources, display density and the
        /// context every dialog is created with.
        /// </summary>
        readonly BaseActivity _actvity;
        /// <summary>
        /// Called on each dialog creation, so every dialog picks up whatever theme id it returns at
        /// that moment.
        /// </summary>
        readonly Func<int> _getDialogTheme;
        /// <summary>
        /// Event given at construction; read through EventToRecord so that an alternate showing can
        /// take its place.
        /// </summary>
        readonly Event _eventToRecord;
        /// <summary>
        /// Asked whether its fragment is active before each dialog, and told of the processing
        /// state and of every dismissal.
        /// </summary>
        readonly IRemoteRecordHelperHost _host;
        readonly IRemoteControlManager _remoteControlManager;
        readonly IRecordingManager _recordingManager;
        readonly IChannelRepository _channelRepository;



        // If we have to use an alternate event from that passed in (e.g. if response is 
        // 'already recorded.' pass back another showing to be a trampoline
        Event _alternateEventToRecord;

        /// <summary>
        /// return the event to record (e.g. either the one passed in or a trampoline one)
        /// </summary>
        Event EventToRecord
        {
            // Once the clash dialog sets the alternate showing, it wins for every later dialog and
            // request; nothing in this class clears it.
            get { return _alternateEventToRecord ?? _eventToRecord; }
        }

        /// <summary>
        /// True when Record Series was chosen; passed to RequestRecord and used to name the
        /// analytics action.
        /// </summary>
        bool _recordseries;
        /// <summary>
        /// Channel rows keyed by service id, loaded once by GetChannelList and then reused for the
        /// helper's lifetime.
        /// </summary>
        Dictionary<int, ChannelRow> _channelList;

        /// <summary>
        /// Set by UpdateConnectionStatus and read only to build the analytics connection label.
        /// </summary>
        bool _connectedToBox;
        bool _connectedToWifi;
        /// <summary>
        /// Set by the lookup in LoadChannelLogo and overwritten in the simulcast HD path; null when
        /// no row has the looked-up service id.
        /// </summary>
        ChannelRow _channel;
        /// <summary>
        /// Each dialog is kept in a field so that its own button handlers and later steps can
        /// dismiss it.
        /// </summary>
        Dialog _dialogRecordSeriesOrEpisode;
        Dialog _dialogRecordResponse;
        Dialog _dialogRecordInHd;
        Dialog _dialogRecordClash;
        IAnalytics _analytics;
        IAuthRepository _authRepository;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="activity">The hosting activity</param>
        /// <param name="host">Interface to host class</param>
        /// <param name="itemDetail">event which you want to record</param>
        /// <param name="eventTheme">Theme constant from ThemeFlags</param>
        /// <param name="recordingManager">Manager used to request recordings</param>
        /// <param name="getDialogTheme">Function that returns the correct theme id for Dialog creation</param>
        public RemoteRecordHelper(BaseActivity activity, IRemoteRecordHelperHost host, Event itemDetail, int eventTheme, IRecordingManager recordingManager, Func<int> getDialogTheme)
        {
            _actvity = activity;
            _eventToRecord = itemDetail;
            _eventTheme = eventTheme;
            _recordingManager = recordingManager;
            _getDialogTheme = getDialogTheme;
            _host = host;

            // These services come from the service locator, so they must be registered before the
            // helper is constructed.
            _analytics = ServiceLocator.Container.Resolve<IAnalytics>();
            _authRepository = ServiceLocator.Container.Resolve<IAuthRepository>();
            _remoteControlManager = ServiceLocator.Container.Resolve<IRemoteControlManager>();
            _channelRepository = ServiceLocator.Container.Resolve<IChannelRepository>();
        }

        // Create the on click listeners, buttons, dialog boxes
        public void DisplayRecordPromptDialog()
        {
            // Every dialog method starts with this check, so no dialog is built for a host whose
            // fragment has gone.
            if (!_host.IsFragmentActive())
            {
                return;
            }

            // we have NO internet connection
            if (!_actvity.IsConnected)
            {
                // With no connection only an analytics event is sent; the user sees no dialog.
                _analytics.SendEvent("Remote Record", "Connection", "No Connection");
                return;
            }

            // Refreshes the Wi-Fi and remote-control flags that DespatchAnalyticsEvent reports
            // once the request is sent.
            UpdateConnectionStatus();

            // Dialog wih 'Record Episode' and 'Record Series' buttons
            _dialogRecordSeriesOrEpisode = CreateThemedDialog();
            _dialogRecordSeriesOrEpisode.SetContentView(Resource.Layout.record_series_episode);
            _dialogRecordSeriesOrEpisode.SetTitle(FontHelper.LoadStyledTitle(Resource.String.recording_issue));

            var recordChannelLogo = _dialogRecordSeriesOrEpisode.FindViewById<ImageView>(Resource.Id.remoterecord_channel_logo);
            var recordProgName = _dialogRecordSeriesOrEpisode.FindViewById<TextView>(Resource.Id.remoterecord_programmename);
            var recordShowDateTime = _dialogRecordSeriesOrEpisode.FindViewById<TextView>(Resource.Id.remoterecord_showing_date_time);
            var recordLabelEpisode = _dialogRecordSeriesOrEpisode.FindViewById<TextView>(Resource.Id.remoterecord_LabelEpisode);
            var remoteRecordLoadingSpinner = _dialogRecordSeriesOrEpisode.FindViewById<ProgressBar>(Resource.Id.remoterecordloadingspinner);

            var recordRecordSeries = _dialogRecordSeriesOrEpisode.FindViewById<Button>(Resource.Id.remoterecord_recordseries);
            var recordRecordEpisode = _dialogRecordSeriesOrEpisode.FindViewById<Button>(Resource.Id.remoterecord_RecordEpisode);
            var recordCancel = _dialogRecordSeriesOrEpisode.FindViewById<Button>(Resource.Id.remoterecord_cancel);

            recordProgName.Text = EventToRecord.name;
            // Also fills _channel as a side effect; the lookup finishes asynchronously after the
            // dialog is built, and the record paths read _channel afterwards.
            LoadChannelLogo(recordChannelLogo);

            // Search and Showcase themes recolour the broadcast time; other themes keep the
            // layout's colour.
            if (_eventTheme == ThemeFlags.Search)
            {
                recordShowDateTime.SetTextColor(ImageUtilites.GetColor(_actvity, Resource.Color.color_tx_sb_green));
            }
            else if (_eventTheme == ThemeFlags.Showcase)
            {
                recordShowDateTime.SetTextColor(ImageUtilites.GetColor(_actvity, Resource.Color.color_tx_sc_pink));
            }

            EventToRecord.UpdateBroadcastTime(recordShowDateTime, true);

            // Record Series appears only for series events; the episode label needs a positive
            // episode or series number, e.g. episodeNo 3 with seriesNo 0 still shows it.
            if (EventToRecord.series)
            {
                recordRecordSeries.Visibility = ViewStates.Visible;

                // Is there an 'Episode / Series Number' - show it if so...
                if (EventToRecord.episodeNo > 0 || EventToRecord.seriesNo > 0)
                {
                    recordLabelEpisode.Visibility = ViewStates.Visible;
                    recordLabelEpisode.Text = string.Format(_actvity.GetString(Resource.String.remoterecord_episode_and_series_number), EventToRecord.episodeNo, EventToRecord.seriesNo);
                }
            }

            // the 'Record Series' button was clicked 
            recordRecordSeries.Click += (a, b) =>
            {
                remoteRecordLoadingSpinner.Visibility = ViewStates.Visible;
                // Must be set before NextDialogChooser, because the request and its analytics can
                // be sent synchronously inside that call.
                _recordseries = true;
                // NextDialogChooser is async void, so this line resumes as soon as it shows the HD
                // dialog or first awaits; the prompt is dismissed before the request finishes.
                NextDialogChooser();
                _dialogRecordSeriesOrEpisode.Dismiss();
            };

            // The 'Record Episode' button was clicked
            recordRecordEpisode.Click += (a, b) =>
            {
                _recordseries = false;
                remoteRecordLoadingSpinner.Visibility = ViewStates.Visible;
                NextDialogChooser();
                _dialogRecordSeriesOrEpisode.Dismiss();
            };

            // Cancel was clicked!
            recordCancel.Click += (a, b) =>
            {
                // Dismissal also reaches the host's OnHelperDismiss through the handler added in
                // CreateThemedDialog.
                _dialogRecordSeriesOrEpisode.Dismiss();
            };

            _dialogRecordSeriesOrEpisode.Show();
        }

        /// <summary>
        /// Display dialog box asking if you want to record the HD version - or
        /// (if the passed in recording is HD) whether you want to record the SD only version.
        /// </summary>
        void DisplayHdDialog(bool simulcast)
        {
            if (!_host.IsFragmentActive())
            {
                return;
            }

            _dialogRecordInHd = CreateThemedDialog();
            _dialogRecordInHd.SetContentView(Resource.Layout.remote_record_recordhd);
            _dialogRecordInHd.SetTitle(FontHelper.LoadStyledTitle(Resource.String.recording_issue));

            var recordChannelLogo = _dialogRecordInHd.FindViewById<ImageView>(Resource.Id.remoterecord_programmelogo);
            var recordProgName = _dialogRecordInHd.FindViewById<TextView>(Resource.Id.remoterecord_programmename);
            var recordShowDateTime = _dialogRecordInHd.FindViewById<TextView>(Resource.Id.remoterecord_showdatetime);
            var recordInHd = _dialogRecordInHd.FindViewById<Button>(Resource.Id.remoterecord_inHd);
            var recordInSd = _dialogRecordInHd.FindViewById<Button>(Resource.Id.remoterecord_inSd);
            var recordCancel = _dialogRecordInHd.FindViewById<Button>(Resource.Id.remoterecord_cancel);

            recordProgName.Text = EventToRecord.name;
            EventToRecord.UpdateBroadcastTime(recordShowDateTime, true);
            // Runs the channel lookup again and resets _channel from EventToRecord's service id.
            LoadChannelLogo(recordChannelLogo);

            recordInHd.Click += async (a, b) =>
            {
                // A non-HD, non-simulcast event is swapped for its HD showing at the same start
                // time, or kept when none is found, and the channel is looked up from the chosen
                // event's service id.
                var selectedEvent = EventToRecord;
                var selectedChannel = _channel;
                if (!EventToRecord.hd && !simulcast)
                {
                    selectedEvent = CheckAndChangeHd(EventToRecord, RecordType.HD) ?? EventToRecord;
                    selectedChannel = await GetHdChannel(selectedEvent.svcId);
                }

                // A simulcast event records its linked Simulcast event, and the shared _channel is
                // overwritten with that event's channel, or null when no row matches.
                if (simulcast)
                {
                    var channels = await GetChannelList();
                    channels.TryGetValue(EventToRecord.Simulcast.svcId, out _channel);
                    selectedEvent = EventToRecord.Simulcast;
                    selectedChannel = _channel;
                }

                RecordReport report = await RecordSelectedItem(selectedEvent, selectedChannel);
                // If no channel row matched the service id, selectedChannel is null here and
                // the event's service id is passed instead.
                OnRecordRequestComplete(report,selectedChannel?.Id ?? selectedEvent.svcId);
                // The dialog stays open while the request is awaited and closes only afterwards.
                _dialogRecordInHd.Dismiss();
            };

            recordInSd.Click += async (a, b) =>
            {
                // An HD event is swapped for its SD showing at the same start time; an SD event is
                // recorded as it is with _channel.
                var tempEventHd = EventToRecord;
                var tempChannel = _channel;
                if (EventToRecord.hd)
                {
                    tempEventHd = CheckAndChangeHd(EventToRecord, RecordType.SD) ?? EventToRecord;
                    tempChannel = await GetHdChannel(tempEventHd.svcId);
                }

                RecordReport report = await RecordSelectedItem(tempEventHd, tempChannel);
                OnRecordRequestComplete(report,tempChannel?.Id ?? tempEventHd.svcId);
                _dialogRecordInHd.Dismiss();
            };

            recordCancel.Click += (a, b) =>
            {
                // Cancel goes back to the first prompt instead of ending the flow; the new prompt
                // is shown before this dialog is dismissed.
                DisplayRecordPromptDialog();
                _dialogRecordInHd.Dismiss();
            };

            _dialogRecordInHd.Show();
        }

        /// <summary>
        /// Sends the record request with the series/episode choice, reports analytics, and tells
        /// the host that the channel is processing, but only when a channel is known.
        /// </summary>
        async Task<RecordReport> RecordSelectedItem(Event eventToRecordFrom, ChannelRow channelToRecordFrom)
        {
            var message = new RecordReport();
            // Dismissing an already dismissed dialog does nothing, so this covers both the direct
            // path and the path from the HD dialog.
            _dialogRecordSeriesOrEpisode.Dismiss();
            await _recordingManager.RequestRecord(eventToRecordFrom, _recordseries);
            DespatchAnalyticsEvent();
            if (channelToRecordFrom != null)
            {
                _host.OnSetRecordingSuccess(RecordingState.Processing, channelToRecordFrom.Id);
            }

            return message;
        }

        void OnRecordRequestComplete(RecordReport recordReport, int channelId)
        {
            DisplayRecordResponseDialog(recordReport);
        }

        // Ok...we have a report back from remote record - let the users see how they did!
        // We could have simplified this giving the applicable text as a parameter...
        // but this makes sense now...
        void DisplayRecordResponseDialog(RecordReport recordReport)
        {
            if (!_host.IsFragmentActive())
            {
                return;
            }

            _dialogRecordResponse = CreateThemedDialog();
            _dialogRecordResponse.SetContentView(Resource.Layout.remote_record_responsedialog);
            _dialogRecordResponse.SetTitle(FontHelper.LoadStyledTitle(Resource.String.recording_issue));

            var recordChannelLogo = _dialogRecordResponse.FindViewById<ImageView>(Resource.Id.remoterecord_programmelogo);
            var recordProgName = _dialogRecordResponse.FindViewById<TextView>(Resource.Id.recordProgName);
            var recordShowDateTime = _dialogRecordResponse.FindViewById<TextView>(Resource.Id.recordShowDateTime);
            var recordLabelEpisode = _dialogRecordResponse.FindViewById<TextView>(Resource.Id.recordLabelEpisode);
            var recordOK = _dialogRecordResponse.FindViewById<Button>(Resource.Id.btn_okay);
            var recordRecordTitle = _dialogRecordResponse.FindViewById<TextView>(Resource.Id.recordTitle);
            var recordRecordTitleDescription = _dialogRecordResponse.FindViewById<TextView>(Resource.Id.recordTitleDescription);

            if (_eventTheme == ThemeFlags.Search)
            {
                recordShowDateTime.SetTextColor(ImageUtilites.GetColor(_actvity, Resource.Color.color_tx_sb_green));
            }
            else if (_eventTheme == ThemeFlags.Showcase)
            {
                recordShowDateTime.SetTextColor(ImageUtilites.GetColor(_actvity, Resource.Color.color_tx_sc_pink));
            }

            EventToRecord.UpdateBroadcastTime(recordShowDateTime, true);
            // A non-zero code shows the failure text and also dismisses the first prompt.
            if (recordReport.Code != ResponseCodeSuccess)
            {
                recordRecordTitle.Text = _actvity.GetString(Resource.String.recordTitleFailed);
                recordRecordTitleDescription.Text = _actvity.GetString(Resource.String.recordTitleDescriptionFailed);
                _dialogRecordSeriesOrEpisode.Dismiss();
            }
            else
            {
                recordRecordTitle.Text = _actvity.GetString(Resource.String.recordTitleSuccess);
                recordRecordTitleDescription.Text = _actvity.GetString(Resource.String.recordTitleDescriptionSuccess);
            }

            recordProgName.Text = EventToRecord.name;
            // A series event with episodeNo above 0, or any event with seriesNo above 0, shows the
            // label; e.g. a non-series event with seriesNo 2 shows it.
            if ((EventToRecord.series && EventToRecord.episodeNo > 0) || EventToRecord.seriesNo > 0)
            {
                recordLabelEpisode.Text = string.Format(_actvity.GetString(Resource.String.remoterecord_episode_and_series_number), EventToRecord.episodeNo, EventToRecord.seriesNo);
                recordLabelEpisode.Visibility = ViewStates.Visible;
            }

            // The host loads this logo, not this class's LoadChannelLogo, so _channel is left
            // unchanged here.
            _host.LoadChannelLogo(recordChannelLogo);
            recordChannelLogo.Visibility = ViewStates.Visible;
            recordShowDateTime.Visibility = ViewStates.Visible;

            // ok - a record report has come back to us...

            recordOK.Click += (a, b) =>
            {
                // clicking Okay 
                _analytics.DispatchLocalHits();
                _dialogRecordResponse.Dismiss();
            };

            _dialogRecordResponse.Show();
        }

        /// <summary>
        /// Display Recording Clash Dialog
        /// </summary>
        public void DisplayRecordingClashDialog(RemoteClashResult clashInfo)
        {
            if (!_host.IsFragmentActive())
            {
                return;
            }

            _dialogRecordClash = CreateThemedDialog();
            _dialogRecordClash.SetContentView(Resource.Layout.remote_record_clashdialog);
            _dialogRecordClash.SetTitle(FontHelper.LoadStyledTitle(Resource.String.recording_clash_title));

            // NumberOfTuners selects the locale's plural form and is also the value formatted into
            // it.
            var textNoTuners = _actvity.Resources.GetQuantityString(Resource.Plurals.remoterecord_tuners, clashInfo.NumberOfTuners, clashInfo.NumberOfTuners);
            // With a clash-free showing, the alternate button switches the flow to it; without
            // one, the button is hidden and a different instruction string is used.
            var hasNextClashFreeShowing = clashInfo.NextClashFreeShowing != null;

            var buttonAlternate = _dialogRecordClash.FindViewById<Button>(Resource.Id.remoterecord_alternate);
            var buttonEvent1 = _dialogRecordClash.FindViewById<Button>(Resource.Id.remoterecord_event1);
            var buttonEvent2 = _dialogRecordClash.FindViewById<Button>(Resource.Id.remoterecord_event2);

            // Both remove buttons start hidden; only the first two clashing events ever get one.
            buttonEvent1.Visibility = ViewStates.Gone;
            buttonEvent2.Visibility = ViewStates.Gone;

            string removeEventsOrGiveUp;
            if (hasNextClashFreeShowing)
            {
                buttonAlternate.Click += (sender, args) =>
                {
                    _dialogRecordClash.Dismiss();
                    // Set before the prompt reopens, so EventToRecord returns the new showing in
                    // that prompt and in every following dialog.
                    _alternateEventToRecord = clashInfo.NextClashFreeShowing;
                    DisplayRecordPromptDialog();
                };
                removeEventsOrGiveUp = _actvity.GetString(Resource.String.remoterecord_removeEventOrOther);
            }
            else
            {
                buttonAlternate.Visibility = ViewStates.Gone;
                removeEventsOrGiveUp = _actvity.GetString(Resource.String.remoterecord_removeEvents);
            }

            var title = _dialogRecordClash.FindViewById<TextView>(Resource.Id.remoterecord_title);
            title.Text = textNoTuners + " " + removeEventsOrGiveUp;

            if (clashInfo.ClashingEvents.Count > 0)
            {
                var clash = clashInfo.ClashingEvents[0];
                var desc1 = string.Format(_actvity.GetString(Resource.String.remoterecord_removeEvent), clash.metaData.name);
                buttonEvent1.Text = desc1;
                // Each handler captures its own clash, so the two buttons delete different
                // recordings.
                buttonEvent1.Click += (sender, args) => CancelClashingEvent(clash);
                buttonEvent1.Visibility = ViewStates.Visible;
            }

            if (clashInfo.ClashingEvents.Count > 1)
            {
                var clash = clashInfo.ClashingEvents[1];
                var desc2 = string.Format(_actvity.GetString(Resource.String.remoterecord_removeEvent), clash.metaData.name);
                buttonEvent2.Text = desc2;
                buttonEvent2.Click += (sender, args) => CancelClashingEvent(clash);
                buttonEvent2.Visibility = ViewStates.Visible;
            }

            _dialogRecordClash.Show();
        }

        #region Local

        /// <summary>
        /// Given serviceId retrieve the channel and return it
        /// </summary>
        /// <param name="serviceId">The service identifier</param>
        async Task<ChannelRow> GetHdChannel(int serviceId)
        {
            // Works for any service id, not only HD ones; returns null when the cached list has no
            // row for it.
            var channels = await GetChannelList();
            channels.TryGetValue(serviceId, out var chan);

            return chan;
        }

        /// <summary>
        /// If we're recording SD and it's HD will return the SD version - and vice versa
        /// </summary>
        Event CheckAndChangeHd(Event show, RecordType recordFormat)
        {
            // Scans showingAgain for a showing with the same start time and the wanted hd flag;
            // the last match wins, and null is returned when showingAgain is null or nothing
            // matches, e.g. asking HD for a 20:00 SD showing skips an HD showing at 22:00.
            var recordHdFormat = recordFormat == RecordType.HD;
            Event recordFormatChanged = null;

            if (show.showingAgain != null)
            {
                // We have an alternative showing again button - find the compliment of the recording
                // you are currently doing
                foreach (var sa in show.showingAgain.@event)
                {
                    if (recordHdFormat)
                    {
                        if (sa.startTime == show.startTime && sa.hd == true)
                        {
                            recordFormatChanged = sa;
                        }
                    }
                    else
                    {
                        if (sa.startTime == show.startTime && sa.hd == false)
                        {
                            recordFormatChanged = sa;
                        }
                    }
                }
            }

            return recordFormatChanged;
        }

        /// <summary>
        /// Internal function to prevent copying and pasting to much code!
        /// </summary>
        async void NextDialogChooser()
        {
            // Second, ask if user wants hd/sd version if available
            var recordHdFormat = RecordType.SD;
            // Looks for the opposite format: HD for an SD event and SD for an HD one.
            if (!EventToRecord.hd)
            {
                recordHdFormat = RecordType.HD;
            }

            // When a counterpart exists, the user chooses in the HD dialog; hdlinkage decides
            // whether its HD button records the linked Simulcast event.
            if (CheckAndChangeHd(EventToRecord,recordHdFormat) != null)
            {
                // There is an alternative
                DisplayHdDialog(EventToRecord.hdlinkage);
            }
            else
            {
                // Third, just go for it!
                RecordReport reports = await RecordSelectedItem(EventToRecord, _channel);
                // Without a counterpart the request goes straight out with _channel; if the logo
                // lookup has not yet set it, the host gets no processing notice.
                OnRecordRequestComplete(reports,EventToRecord.svcId);
            }

        }

        /// <summary>
        /// Load the channel logo into a list view cell
        /// </summary>
        /// <param name="channelLogo">ImageView that'll receive the logo</param>
        async void LoadChannelLogo(ImageView channelLogo)
        {
            // The lookup sets _channel even when the method later returns early for lack of a host
            // or an image path.
            var channels = await GetChannelList();
            channels.TryGetValue(EventToRecord.svcId, out _channel);
            if (_channel == null)
            {
                return;
            }

            // Checked after the await because the fragment can go away while the channel list
            // loads.
            if (!_host.IsFragmentActive())
            {
                return;
            }

            var density = _actvity.Resources.DisplayMetrics.Density;
            // Truncated to int, so density 1.5 gives 108 by 108 pixels.
            var imgWidth = (int)(density * LogoBaseWidth);
            var imgHeight = (int)(density * LogoBaseHeight);
            // With no image path in the auth file no logo is loaded, and the ImageView keeps
            // whatever it already showed.
            var imagePath = _authRepository.AuthFile?.Paths?.Image;
            if (imagePath == null)
            {
                return;
            }

            var imageUri = string.Format(ImgUrlFormat, imagePath, imgWidth, imgHeight, ResizeMode, _channel.LogoUrl);
            ImageUtilites.LoadImage(imageUri, channelLogo);
        }

        /// <summary>
        /// Theme our dialog boxes...
        /// </summary>
        /// <returns>The themed dialog</returns>
        Dialog CreateThemedDialog()
        {
            // Read on every call, so each dialog of the flow uses the theme current at its
            // creation.
            var theme = _getDialogTheme();
            var dialog = new Dialog(_actvity, theme);
            // Runs on every dismissal, including the ones between steps of the flow, so the host
            // hears OnHelperDismiss several times per request.
            dialog.DismissEvent += (a, b) => {
                _host.OnHelperDismiss();
                _analytics.DispatchLocalHits();
            };
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);
            return dialog;
        }

        /// <summary>
        /// Find if we are connected to the internet
        /// </summary>
        void UpdateConnectionStatus()
        {
            // With no active network, or one that is not connected, both flags are cleared.
            var cm = (ConnectivityManager)_actvity.BaseContext.GetSystemService(Context.ConnectivityService);
            var info = cm.ActiveNetworkInfo;
            var connected = info?.IsConnected ?? false;

            if (!connected)
            {
                _connectedToBox = false;
                _connectedToWifi = false;
                return;
            }

            _connectedToWifi = info.Type == ConnectivityType.Wifi;

            // Counts as connected to the box only over Wi-Fi with the remote control's default
            // device active; mobile data never counts.
            _connectedToBox = _connectedToWifi && _remoteControlManager.IsDefaultDeviceActive;
        }

        void DespatchAnalyticsEvent()
        {
            // Sends two events: the chosen action with the event name, then the connection label
            // derived from UpdateConnectionStatus's flags.
            var recordAction = _recordseries ? "Record Series" : "Record Episode";
            _analytics.SendEvent("Remote Record", recordAction, EventToRecord.name);

            string connection;
            if (_connectedToBox)
            {
                connection = "Wifi - RC";
            }
            else if (_connectedToWifi)
            {
                connection = "Wifi - No RC";
            }
            else
            {
                connection = "Mobile";
            }

            _analytics.SendEvent("Remote Record", "Connection", connection);
        }

        async Task<Dictionary<int, ChannelRow>> GetChannelList()
        {
            // Loads the dictionary on first use and caches it; calls that start before the first
            // load ends each load it, and the last one to finish is kept.
            var channels = _channelList;
            if (channels == null)
            {
                channels = _channelList = await _channelRepository.GetAllAsDictionary();
            }

            return channels;
        }

        async void CancelClashingEvent(RpData clash)
        {
            // The spinner shows and all three buttons are disabled while the delete is awaited;
            // then the clash dialog closes and the prompt restarts for EventToRecord.
            var progressIndicator = _dialogRecordClash.FindViewById(Resource.Id.remoterecordloadingspinner);
            var buttonAlternate = _dialogRecordClash.FindViewById<Button>(Resource.Id.remoterecord_alternate);
            var buttonEvent1 = _dialogRecordClash.FindViewById<Button>(Resource.Id.remoterecord_event1);
            var buttonEvent2 = _dialogRecordClash.FindViewById<Button>(Resource.Id.remoterecord_event2);

            progressIndicator.Visibility = ViewStates.Visible;
            buttonAlternate.Enabled = false;
            buttonEvent1.Enabled = false;
            buttonEvent2.Enabled = false;

            await _recordingManager.RequestDelete(clash);
            _dialogRecordClash.Dismiss();
            DisplayRecordPromptDialog();
        }
        #endregion

        /// <summary>
        /// IsFragmentActive is checked before each dialog is built and again after the channel list
        /// loads for the logo.
        /// </summary>
        public interface IRemoteRecordHelperHost
        {
            /// <summary>
            /// Message sent when record request, attempt is complete. Success or failed
            /// </summary>
            void OnSetRecordingSuccess(RecordingState state, int channelId);

            /// <summary>
            /// Let us know the helper has been dismissed/cancelled
            /// </summary>
            void OnHelperDismiss();

            /// <summary>
            /// Load the channel logo into the specified target
            /// </summary>
            /// <param name="channelLogo">The target ImageView</param>
            void LoadChannelLogo(ImageView channelLogo);
            bool IsFragmentActive();
        }
    }

    /// <summary>
    /// Passed to the response dialog, where Code 0 means success.
    /// </summary>
    public class RecordReport
    {
        public int Code { get; set; }
    }
}
