/*
 * Shows the user's recorded or planned TV items, grouped by series, in a RecyclerView list inside
 * an Android support fragment. A background loader reads recordings and channels, groups, filters
 * and sorts them, and turns them into list rows. Those rows are posted back to the UI thread for
 * binding. The fragment keeps the current sort and filter and saves them across recreation. It
 * rebuilds the loader's argument bundle from them whenever they change, a sync completes, or a
 * quick delete finishes. A tap opens either an episode list or a detail screen; a long press on a
 * recorded item opens a delete dialog, and the filter sections for a sidebar are built from the
 * same sort and filter state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Brirolin.Droid.Utilities;
using Brirolin.Droid.Views.Channels;
using Brirolin.Droid.Views.Filters;
using Brirolin.Droid.Views.Home;
using Brirolin.Droid.Views.Zoom;
using Newtonsoft.Json;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Shared.Data;
using Brirolin.Shared.Data.Sql;
using Brirolin.Shared.Enums;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Com.Nostra13.Universalimageloader.Core;
using Com.Nostra13.Universalimageloader.Core.Display;
using SharedEnums = Brirolin.Shared.Enums.SharedEnums;

namespace Brirolin.Droid.Views.MyTv
{
    public class MyTvSeriesListFragment : Android.Support.V4.App.Fragment, Android.Support.V4.App.LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// These keys are used both in the fragment's saved state and in the loader's argument
        /// bundle, so the nested loader reads the same names the fragment writes.
        /// </summary>
        private const string FilterKey = "Filter";
        private const string SortKey = "Sort";
        private const string IsRecordedKey = "IsRecorded";

        /// <summary>
        /// Identifies this loader within the fragment's LoaderManager; InitLoader and RestartLoader
        /// must use the same id to reach the same loader.
        /// </summary>
        private const int LoaderId = 4;

        public SharedEnums.SavedItemSorting Sort { get; private set; }
        public SharedEnums.SavedItemFiltering Filter { get; private set; }

        private LinearLayoutManager _layoutManager;
        private MyTvSeriesListAdapter _adapter;
        private RecyclerView _recycler;
        private TextView _errorLabel;
        private bool _isRecorded;

        private IMessenger _messenger;
        private IImageManager _imageManager;
        private IRecordingManager _recordingManager;
        private ISettingsService _settings;
        private RelativeLayout _popup;

        /// <summary>
        /// Passes the recorded/planned flag through the Arguments bundle rather than a field, so
        /// Android can restore it when it recreates the fragment.
        /// </summary>
        public static MyTvSeriesListFragment NewInstance(bool isRecorded)
        {
            Bundle args = new Bundle();
            args.PutBoolean(IsRecordedKey, isRecorded);

            return new MyTvSeriesListFragment
            {
                Arguments = args
            };
        }

        /// <summary>
        /// Reads the mode, picks default sort and filter, and overrides them from saved state if
        /// present. It then starts the loader, so the first load already uses any restored sort and
        /// filter.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _isRecorded = Arguments.GetBoolean(IsRecordedKey);

            // Recorded lists default to newest first and planned lists to soonest first; these
            // defaults also decide which sort option GetFilterModels marks as selected.
            Sort = _isRecorded ? SharedEnums.SavedItemSorting.Latest : SharedEnums.SavedItemSorting.Soonest;
            Filter = SharedEnums.SavedItemFiltering.All;

            if (savedInstanceState != null)
            {
                Filter = (SharedEnums.SavedItemFiltering) savedInstanceState.GetInt(FilterKey);
                Sort = (SharedEnums.SavedItemSorting) savedInstanceState.GetInt(SortKey);
            }

            _messenger = ServiceLocator.Container.Resolve<IMessenger>();
            _imageManager = ServiceLocator.Container.Resolve<IImageManager>();
            _recordingManager = ServiceLocator.Container.Resolve<IRecordingManager>();
            _settings = ServiceLocator.Container.Resolve<ISettingsService>();

            _adapter = ServiceLocator.Container.Resolve<MyTvSeriesListAdapter>();
            // Set here, before OnCreateView attaches the adapter, because RecyclerView rejects a
            // change to stable ids once the adapter has registered observers.
            _adapter.HasStableIds = true;
            _adapter.ItemClick += Adapter_ItemClick;
            _adapter.ItemLongClick += _adapter_ItemLongClick;
            // The adapter receives the placeholder's resource name rather than its id.
            _adapter.PlaceholderName = Resources.GetResourceName(Resource.Drawable.HmPlaceholder);

            _layoutManager = new LinearLayoutManager(Activity);

            // InitLoader reuses an existing loader with this id across configuration changes and
            // only builds a new one, with these args, if none exists.
            var args = SeriesListLoader.NewBundle(_isRecorded, Sort, Filter);
            LoaderManager.InitLoader(LoaderId, args, this);
        }

        /// <summary>
        /// If the host is a HomeActivity, looks up the fragment tagged "recordings" and asks it to
        /// set up the filter sidebar; with any other host, or no such fragment, nothing happens.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            var activity = Activity as HomeActivity;
            if (activity == null)
            {
                return;
            }
            var parent = activity.SupportFragmentManager.FindFragmentByTag("recordings") as MyTvSeriesListActivity;
            parent?.InitFilterSidebar();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is inflated without attaching to the container, as a fragment's root view
            // must be.
            var root = inflater.Inflate(Resource.Layout.SeriesListFragment, container, false);

            _recycler = root.FindViewById<RecyclerView>(Resource.Id.recycler);
            _recycler.HasFixedSize = true;
            _recycler.SetLayoutManager(_layoutManager);
            _recycler.SetAdapter(_adapter);

            _popup = root.FindViewById<RelativeLayout>(Resource.Id.popup);
            var popupClose = root.FindViewById<ImageView>(Resource.Id.popup_close);
            popupClose.Clickable = true;
            // Closing the hint popup stores true under "delete_recording_list"; Bind shows the
            // popup only while that setting reads null, so after one close it never reappears.
            popupClose.Click += (sender, e) =>
            {
                _popup.Visibility = ViewStates.Gone;
                _settings.WriteBool("delete_recording_list", true);
            };

            _errorLabel = root.FindViewById<TextView>(Resource.Id.error);
            _errorLabel.Text = _isRecorded ? Resources.GetString(Resource.String.MyTvEmptyRecordedText) : Resources.GetString(Resource.String.MyTvEmptyPlannedText);

            return root;
        }

        /// <summary>
        /// Only the filter and sort are saved; the mode comes back from Arguments and the list is
        /// reloaded by the loader.
        /// </summary>
        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutInt(FilterKey, (int) Filter);
            outState.PutInt(SortKey, (int) Sort);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Refreshes on sync only while the fragment is resumed; OnPause removes the
            // subscription so a paused fragment never restarts its loader.
            _messenger.Subscribe(this, "SyncComplete", RestartLoader);
        }

        public override void OnPause()
        {
            base.OnPause();
            _messenger.Unsubscribe(this, "SyncComplete");
        }

        /// <summary>
        /// Marshals to the UI thread so the LoaderManager call runs there whatever thread invoked
        /// this. If the fragment is detached, Activity is null and the refresh is skipped.
        /// </summary>
        private void RestartLoader()
        {
            Activity?.RunOnUiThread(() =>
            {
                // A new bundle is built from the current Sort and Filter, so a changed selection
                // reaches the loader's Load on the next run.
                var args = SeriesListLoader.NewBundle(_isRecorded, Sort, Filter);
                LoaderManager.RestartLoader(LoaderId, args, this);
            });
        }

        /// <summary>
        /// Runs on the UI thread after every load. The empty-state label is visible exactly when
        /// there are no rows.
        /// </summary>
        private void Bind(List<MyTvSeriesModel> models)
        {
            _errorLabel.Visibility = models.Count > 0 ? ViewStates.Gone : ViewStates.Visible;
            _adapter.UpdateEvents(models);

            var deleteRecordingPopup = _settings.ReadBool("delete_recording_list");
            // The quick-delete hint shows only if the setting has never been written and there is
            // at least one row; an empty list hides it even for a first-time user.
            _popup.Visibility = deleteRecordingPopup == null && models.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Builds a themed dialog that can be dismissed by the back button or a touch outside, used
        /// by the quick-delete flow.
        /// </summary>
        private Dialog CreateThemedDialog()
        {
            var dialog = new Dialog(Activity, Resource.Style.DialogTheme);
            dialog.SetCanceledOnTouchOutside(true);
            dialog.SetCancelable(true);
            return dialog;
        }

        /// <summary>
        /// Opens the quick-delete dialog, only in recorded mode and only for rows that carry a
        /// grouped item. For a group of more than one, the texts speak of the whole series and show
        /// the count. For example, a count of 3 formats the series message with 3, while a single
        /// item leaves the number label empty.
        /// </summary>
        private void _adapter_ItemLongClick(object sender, MyTvSeriesModel model)
        {
            if (!_isRecorded)
            {
                return;
            }
            var series = model?.Item;

            if (series == null)
            {
                return;
            }

            ServiceLocator.Container.Resolve<IAnalytics>().SendEvent(
                "Experiments",
                "My TV Quick Delete Open",
                model.TopText);

            var view = CreateThemedDialog();
            view.SetContentView(Resource.Layout.MyTvDeleteLayout);
            var title = FontHelper.LoadStyledTitle(series.Count > 1 ? Resource.String.MyTvQuickDeleteAll : Resource.String.MyTvQuickDeleteItem);
            view.SetTitle(title);
            var image = view.FindViewById<ImageView>(Resource.Id.preview);
            var preTitle = view.FindViewById<TextView>(Resource.Id.pre_title);
            var postTitle = view.FindViewById<TextView>(Resource.Id.post_title);
            var number = view.FindViewById<TextView>(Resource.Id.number);
            var yes = view.FindViewById<Button>(Resource.Id.yes);
            var no = view.FindViewById<Button>(Resource.Id.no);

            // The preview uses the full-size cache URL, loaded with a 150 ms fade-in and cached
            // both on disk and in memory.
            var url = _imageManager.GetUrlForCache(model.PreviewImageUrl, ImageType.FullSize, true);

            var options = new DisplayImageOptions.Builder()
                .Displayer(new FadeInBitmapDisplayer(150))
                .CacheOnDisk(true)
                .CacheInMemory(true)
                .Build();

            ImageLoader.Instance.DisplayImage(
                url,
                image,
                options,
                new MySimpleImageLoadingListener(CynotixTheme.MyTv));
            preTitle.Text = series.Count > 1 ? Resources.GetString(Resource.String.MyTvQuickDeleteSeriesMsg1) : Resources.GetString(Resource.String.MyTvQuickDeleteItemMsg1);
            postTitle.Text = model.TopText;
            number.Text = series.Count > 1 ? string.Format(Resources.GetString(Resource.String.MyTvQuickDeleteSeriesMsg2), series.Count) : string.Empty;
            // Deletes each recording of the group one after another, awaiting each request, then
            // reloads the list and closes the dialog. The list refreshes only after all delete
            // requests have completed.
            yes.Click += async (senderYes, e) =>
            {
                ServiceLocator.Container.Resolve<IAnalytics>().SendEvent(
                    "Experiments",
                    series.Count > 1 ? "My TV Quick Delete Series" : "My TV Quick Delete Episode",
                    model.TopText);

                foreach (var item in series.Series)
                {
                    await _recordingManager.RequestDelete(item);
                }

                RestartLoader();
                view.Dismiss();
            };
            no.Click += (senderNo, e) =>
            {
                ServiceLocator.Container.Resolve<IAnalytics>().SendEvent(
                    "Experiments",
                    "My TV Quick Delete Dismiss",
                    model.TopText);

                view.Dismiss();
            };
            view.Show();
        }

        /// <summary>
        /// Groups with more than one item open the episode list keyed by the first item's SCRID. A
        /// single item opens the zoom screen with its event, service and local ids. Rows without a
        /// grouped item are ignored.
        /// </summary>
        private void Adapter_ItemClick(object sender, MyTvSeriesModel model)
        {
            var series = model?.Item;

            if (series == null)
            {
                return;
            }

            if (series.Count > 1)
            {
                var intent = MyTvEpisodeListActivity.CreateStartIntent(Activity, series.First.SCRID);
                StartActivity(intent);
            }
            else
            {
                var item = series.First;
                var intent = new Intent(Activity, typeof(ZoomActivity));
                intent.PutExtra("themeId", Enums.ThemeFlags.SavedItems);
                intent.PutExtra("titleId", Resource.String.MyTvSeriesListHeader);
                intent.PutExtra("eventId", item.metaData.evtId);
                intent.PutExtra("serviceId", item.metaData.svcId);
                intent.PutExtra("localId", item.metaData.localId);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Builds the sidebar sections. Recorded mode has two, genre at index 0 and sort at index
        /// 1; planned mode has only the sort section at index 0.
        /// </summary>
        public FilterSectionModel[] GetFilterModels()
        {
            var models = new FilterSectionModel[_isRecorded ? 2 : 1];

            if (_isRecorded)
            {
                var genre = new List<SharedEnums.SavedItemFiltering> { SharedEnums.SavedItemFiltering.All, SharedEnums.SavedItemFiltering.News, SharedEnums.SavedItemFiltering.Sports, SharedEnums.SavedItemFiltering.Movies };
                var genreItems = genre.Select(GenreRowToFilterItemModel).ToArray();

                if (genreItems != null && genreItems.Count() > 0)
                {
                    // Selection defaults to the first genre entry, All. If Filter is something
                    // else and matches an entry's id, that entry is selected instead. For example,
                    // Filter = Sports selects the Sports row, and an unmatched value falls back to
                    // All.
                    var firstItem = genreItems[0];

                    if (Filter != SharedEnums.SavedItemFiltering.All)
                    {
                        var selected = genreItems.FirstOrDefault(i => (int)Filter == i.Id);

                        if (selected != null)
                        {
                            firstItem = selected;
                        }
                    }

                    firstItem.IsSelected = true;
                }

                models[0] = new FilterSectionModel
                {
                    Title = Resources.GetString(Resource.String.BySeriesGenreSection),
                    Items = genreItems
                };
            }

            var sortItems = new List<FilterItemModel>();

            // Marks the option equal to the current Sort. A Sort value not offered in this mode,
            // such as a restored one from the other mode, leaves no sort item selected.
            foreach (var option in GetSortOptions())
            {
                var sortItem = new FilterItemModel
                {
                    Title = GetSortOptionName(option),
                    Id = (int) option
                };

                if (option == Sort)
                {
                    sortItem.IsSelected = true;
                }

                sortItems.Add(sortItem);
            }

            models[_isRecorded ? 1 : 0] = new FilterSectionModel
            {
                Title = Resources.GetString(_isRecorded ? Resource.String.MyTvSortSection : Resource.String.ChannelTitleSortItem),
                Items = sortItems.ToArray()
            };

            return models;
        }


        /// <summary>
        /// Turns a filter value into a sidebar item whose Id is the enum's integer value; SetFilter
        /// later casts that Id back.
        /// </summary>
        private FilterItemModel GenreRowToFilterItemModel(SharedEnums.SavedItemFiltering row)
        {
            return new FilterItemModel
            {
                Title = GetFilterOptionName(row),
                Id = (int) row
            };
        }

        /// <summary>
        /// Sidebar ids share one integer space. An id of 100 or more is taken as a sort value and
        /// anything lower as a filter, so id 100 sets Sort and id 3 sets Filter. Either change
        /// restarts the loader with the new state.
        /// </summary>
        internal void SetFilter(int id)
        {
            if (id >= 100)
            {
                Sort = (SharedEnums.SavedItemSorting) id;
            }
            else
            {
                Filter = (SharedEnums.SavedItemFiltering) id;
            }

            RestartLoader();
        }

        /// <summary>
        /// Both modes offer Longest; the first option differs, Latest for recorded and Soonest for
        /// planned, matching the defaults set in OnCreate.
        /// </summary>
        private SharedEnums.SavedItemSorting[] GetSortOptions()
        {
            if (_isRecorded)
            {
                return new[]
                {
                    SharedEnums.SavedItemSorting.Latest,
                    SharedEnums.SavedItemSorting.Longest
                };
            }

            return new[]
            {
                SharedEnums.SavedItemSorting.Soonest,
                SharedEnums.SavedItemSorting.Longest
            };
        }

        /// <summary>
        /// Filter values outside the four handled cases get an empty title.
        /// </summary>
        private string GetFilterOptionName(SharedEnums.SavedItemFiltering s)
        {
            switch (s)
            {
                case SharedEnums.SavedItemFiltering.All:
                    return GetString(Resource.String.ChannelGenreAll);
                case SharedEnums.SavedItemFiltering.News:
                    return GetString(Resource.String.ByCategoriesNews);
                case SharedEnums.SavedItemFiltering.Sports:
                    return GetString(Resource.String.MyTvFilterSport);
                case SharedEnums.SavedItemFiltering.Movies:
                    return GetString(Resource.String.ByCategoriesMovies);
            }

            return string.Empty;
        }

        /// <summary>
        /// Adds one view per adapter entry to the layout. Each click handler captures a copy of the
        /// loop index so that it refers to its own entry and not the final value of i.
        /// </summary>
        private void AdapterToLinearLayout(MyTvFilterDialogAdapter<SharedEnums.SavedItemFiltering> adapter, LinearLayout layout)
        {
            for (var i = 0; i < adapter.Count; i++)
            {
                var view = adapter.GetView(i, null, layout);
                var index = i;
                view.Click += (sender, args) => ListItemClicked(adapter, layout, adapter[index]);
                layout.AddView(view);
            }
        }

        /// <summary>
        /// Records the chosen category, then clears and repopulates the layout so every row is
        /// redrawn with the new selection.
        /// </summary>
        private void ListItemClicked(MyTvFilterDialogAdapter<SharedEnums.SavedItemFiltering> adapter, LinearLayout layout, SharedEnums.SavedItemFiltering selectedFilter)
        {
            adapter.SelectedCategory = selectedFilter;
            layout.RemoveAllViews();
            AdapterToLinearLayout(adapter, layout);
        }

        /// <summary>
        /// Builds a full-width radio button for a sort option with the given height and padding.
        /// Its view id is the sort's integer value, and it starts checked when the option equals
        /// the current Sort.
        /// </summary>
        private RadioButton CreateDialogRadioButton(SharedEnums.SavedItemSorting option, int padding, int minHeight)
        {
            var layout = new RadioGroup.LayoutParams(RadioGroup.LayoutParams.MatchParent, minHeight);

            var button = new RadioButton(Activity)
            {
                Text = GetSortOptionName(option),
                Checked = option == Sort,
                Id = (int) option,
                LayoutParameters = layout,
                Gravity = GravityFlags.Left | GravityFlags.CenterVertical
            };

            button.SetPadding(padding, 0, 0, 0);
            button.SetTextSize(ComplexUnitType.Sp, 20);
            button.SetTextColor(Color.White);
            FontHelper.SetTypeFace(FontHelper.Body, button);
            button.SetButtonDrawable(Resource.Drawable.RadioButton);

            button.CompoundDrawablePadding = padding;
            button.SetBackgroundResource(Resource.Drawable.DialogButtonBackground);

            return button;
        }

        /// <summary>
        /// Sort values outside the three handled cases get an empty label.
        /// </summary>
        private string GetSortOptionName(SharedEnums.SavedItemSorting s)
        {
            switch (s)
            {
                case SharedEnums.SavedItemSorting.Longest:
                    return GetString(Resource.String.MyTvOptionSortByLongest);
                case SharedEnums.SavedItemSorting.Latest:
                    return GetString(Resource.String.MyTvOptionSortByRecentlyRecorded);
                case SharedEnums.SavedItemSorting.Soonest:
                    return GetString(Resource.String.MyTvOptionSortBySoonest);
            }

            return string.Empty;
        }

        /// <summary>
        /// Called by the LoaderManager when it needs a new loader for InitLoader or RestartLoader;
        /// args is the bundle from SeriesListLoader.NewBundle.
        /// </summary>
        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            return new SeriesListLoader(Activity, args);
        }

        /// <summary>
        /// Results arrive wrapped as a Java object. Any other payload, or a wrapper with no list,
        /// is ignored and the current rows stay as they are.
        /// </summary>
        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            var wrapper = data as JavaObjectWrapper<List<MyTvSeriesModel>>;
            if (wrapper == null)
            {
                return;
            }

            var result = wrapper.Obj;
            if (result == null)
            {
                return;
            }

            // Binding is posted through the recycler so it runs on the UI thread, through the
            // view's message queue.
            _recycler.Post(() => Bind(result));
        }

        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {
        }

        /// <summary>
        /// Runs the data load off the UI thread through BaseAsyncLoader. Its mode, filter and sort
        /// come only from the bundle, not from the fragment's fields.
        /// </summary>
        public class SeriesListLoader : BaseAsyncLoader<List<MyTvSeriesModel>>
        {
            private Bundle _args;

            public SeriesListLoader(Context context, Bundle args) : base(context)
            {
                _args = args;
            }

            /// <summary>
            /// Builds the argument bundle with the same keys Load reads back.
            /// </summary>
            public static Bundle NewBundle(bool isRecorded, SharedEnums.SavedItemSorting sort, SharedEnums.SavedItemFiltering filter)
            {
                var args = new Bundle();
                args.PutBoolean(IsRecordedKey, isRecorded);
                args.PutInt(FilterKey, (int) filter);
                args.PutInt(SortKey, (int) sort);

                return args;
            }

            /// <summary>
            /// Starts the channel lookup first so it runs alongside the recordings request, then
            /// blocks on both with Task.WaitAll. Both modes then group, filter, sort, convert to
            /// rows and drop null rows; planned mode also removes items already finished at the
            /// current UTC time.
            /// </summary>
            protected override JavaObjectWrapper<List<MyTvSeriesModel>> Load()
            {
                var isRecorded = _args.GetBoolean(IsRecordedKey);
                var filter = (SharedEnums.SavedItemFiltering) _args.GetInt(FilterKey);
                var sort = (SharedEnums.SavedItemSorting) _args.GetInt(SortKey);
                var stringFormatService = ServiceLocator.Container.Resolve<IStringFormatService>();
                var recordings = ServiceLocator.Container.Resolve<IRecordingManager>();
                var channelRepo = ServiceLocator.Container.Resolve<IChannelRepository>();
                var getChannels = channelRepo.GetAllAsDictionary();
                if (isRecorded)
                {
                    var getModel = recordings.GetRecorded();
                    Task.WaitAll(getChannels, getModel);
                    var channels = getChannels.Result;
                    var model = getModel.Result;
                    // Filtering is applied before sorting on the grouped items, and the rows are
                    // read from Result afterwards.
                    var items = new GroupedSavedItems(model);
                    items.ApplyFiltering(filter);
                    items.ApplySorting(sort);

                    var viewModels = items.Result.Select(i => ItemToModel(i, channels, true, stringFormatService))
                        .Where(m => m != null).ToList();

                    var wrapper = new JavaObjectWrapper<List<MyTvSeriesModel>>
                    {
                        Obj = viewModels
                    };

                    return wrapper;
                }

                var getModelPlanned = recordings.GetPlanned();
                Task.WaitAll(getChannels, getModelPlanned);
                var channelsPlanned = getChannels.Result;
                var now = DateTime.UtcNow;
                var modelPlanned = getModelPlanned.Result;
                // One timestamp is taken for every item, so all planned items are judged finished
                // against the same instant.
                modelPlanned = modelPlanned.Where(p => !p.metaData.IsFinished(now)).ToList();
                var itemsPlanned = new GroupedSavedItems(modelPlanned);
                itemsPlanned.ApplyFiltering(filter);
                itemsPlanned.ApplySorting(sort);

                var viewModelsPlanned = itemsPlanned.Result.Select(i => ItemToModel(i, channelsPlanned, false, stringFormatService))
                    .Where(m => m != null).ToList();

                var wrapperPlanned = new JavaObjectWrapper<List<MyTvSeriesModel>>
                {
                    Obj = viewModelsPlanned
                };

                return wrapperPlanned;
            }

            /// <summary>
            /// Converts one group into a row using its first item. A group with no first item or no
            /// metaData yields null, which Load removes.
            /// </summary>
            private MyTvSeriesModel ItemToModel(GroupedSavedItem item, Dictionary<int, ChannelRow> channels, bool isRecorded,
                IStringFormatService stringFormatService)
            {
                var first = item.First;

                if (first?.metaData == null)
                {
                    return null;
                }

                ChannelRow channel;
                // The channel is matched by service id first. If that fails, the first channel
                // whose Lcn equals the item's channel number is used, and with no match the logo
                // and service id stay null.
                channels.TryGetValue(first.metaData.svcId, out channel);

                if (channel == null && channels != null)
                {
                    var anotherChannel = channels.Values.FirstOrDefault(x => x.Lcn == first.ChannelNumber);
                    if (anotherChannel != null)
                    {
                        channel = anotherChannel;
                    }
                }

                var description = string.Empty;
                if (isRecorded)
                {
                    // For recorded groups of more than one item the second line shows the count;
                    // for example, a count of 4 formats MyTvSeriesCountItem with 4. A single
                    // recording shows its broadcast day. Planned items always show the day with a
                    // short day name.
                    description = item.Count > 1
                        ? string.Format(Context.GetString(Resource.String.MyTvSeriesCountItem), item.Count)
                        : stringFormatService.GetFriendlierBroadcastDay(first.metaData.Start, first.metaData.End);
                }
                else
                {
                    description = stringFormatService.GetFriendlyBroadcastDayWithShortDayString(first.metaData.Start,
                        first.metaData.End);
                }

                return new MyTvSeriesModel
                {
                    TopText = first.metaData.name,
                    BottomText = description,
                    IsSeries = item.IsSeries,
                    IsUnwatched = !first.Watched && first.metaData.IsFinished(DateTime.UtcNow),
                    PreviewImageUrl = first.metaData.image,
                    ChannelImageUrl = channel?.LogoUrl,
                    Item = item,
                    SvcId = channel?.Id
                };
            }
        }
    }
}
