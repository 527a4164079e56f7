/*
 * Shows a list of what's-new items passed in as a JSON string extra and measures how long the
 * screen is in the foreground. On continue it reports that time to analytics and opens the home
 * screen. CreateIntent serializes the items, and OnCreate deserializes them and inflates one row
 * per item into the item container.
 */
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Views.Home;
using Brirolin.Shared.Analytics;
using Newtonsoft.Json;

namespace Brirolin.Droid.Views.WhatsNew
{
  [Activity(Label = "@string/whats_new_title", Theme = "@style/Theme.Brirolin.WhatsNew")]
  public class WhatsNewActivity : BaseActivity
  {
    private const string ItemsKey = "whats_new_items";

    private Stopwatch _viewingTime;
    private WhatsNewItem[] _items;
    private Button _continueButton;
    private LinearLayout _itemContainer;

    protected override void OnCreate(Bundle savedInstanceState)
    {
      base.OnCreate(savedInstanceState);
      SetContentView(Resource.Layout.activity_whatsnew);

      _continueButton = FindViewById<Button>(Resource.Id.continueButton);
      _continueButton.Click += ContinueButton_Click;

      _itemContainer = FindViewById<LinearLayout>(Resource.Id.items);

      var itemsString = Intent?.GetStringExtra(ItemsKey);
      // A missing extra gives an empty list, so the screen shows only its fixed layout and the
      // continue button.
      _items = itemsString == null
          ? Array.Empty<WhatsNewItem>()
          : JsonConvert.DeserializeObject<WhatsNewItem[]>(itemsString);

      foreach (var item in _items)
      {
        var root = LayoutInflater.Inflate(Resource.Layout.layout_whatsnew_item, _itemContainer, false);

        var icon = root.FindViewById<ImageView>(Resource.Id.iconView);
        // Icon holds a drawable resource ID and is passed straight to SetImageResource.
        icon.SetImageResource(item.Icon);

        var title = root.FindViewById<TextView>(Resource.Id.titleText);
        title.Text = item.Title;

        var desc = root.FindViewById<TextView>(Resource.Id.descText);
        desc.Text = item.Desc;

        _itemContainer.AddView(root);
      }

      // The stopwatch is created here because OnCreate runs before OnResume starts it. OnResume
      // and OnPause start and stop the same stopwatch, so the time adds up over every foreground
      // period and leaves out time in the background.
      _viewingTime = new Stopwatch();
    }

    protected override void OnResume()
    {
      base.OnResume();
      _viewingTime.Start();
    }

    protected override void OnPause()
    {
      _viewingTime.Stop();
      base.OnPause();
    }

    public override string GetScreenName() => "What's New";

    private void ContinueButton_Click(object sender, EventArgs e)
    {
      _viewingTime.Stop();
      SendViewingTime(_viewingTime.ElapsedMilliseconds);

      StartActivity(typeof(HomeActivity));
      Finish();
    }

    private void SendViewingTime(long viewTimeMs)
    {
      // The elapsed milliseconds are turned into an interval label before sending. With no
      // analytics object, the event is skipped.
      var description = TimeIntervals.IntervalForTime(viewTimeMs);
      Analytics?.SendEvent("Screen View Times", "What's New", description);
    }

    public static Intent CreateIntent(Context context, WhatsNewItem[] items)
    {
      var intent = new Intent(context, typeof(WhatsNewActivity));
      intent.PutExtra(ItemsKey, JsonConvert.SerializeObject(items));

      return intent;
    }
  }

  public class WhatsNewItem
  {
    public string Title { get; set; }
    public string Desc { get; set; }
    public int Icon { get; set; }
  }
}
