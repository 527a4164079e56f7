/*
 * Collects a six-digit pairing code, one digit per text field, and submits it through a loader.
 * Typing a digit moves focus forward, and backspace in an empty field moves back. Pair runs when
 * the last field is filled with all six valid, or from the pair button or the last field's editor
 * action. It validates the digits, shows a loading dialog and starts the loader, whose background
 * Load runs the add-paired-device command and, on success, a sync. The boolean result returns
 * through OnLoadFinished, which posts PairSuccess or PairError to the UI thread.
 */
using System.Text;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Brirolin.Droid.Data;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Data.Http;
using Brirolin.Shared.Utilities;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using Object = Java.Lang.Object;
#pragma warning disable 618

namespace Brirolin.Droid.Views.Onboarding
{
    public class PairCodeEntryFragment : BaseFullScreenFragment
        , LoaderManager.ILoaderCallbacks
    {
        /// <summary>
        /// This one ID is shared by InitLoader in OnCreate and by Pair, so a restarted loader
        /// replaces the previous pairing attempt.
        /// </summary>
        private const int LoaderId = 1;

        public override string GetScreenName() => "Pairing";

        /// <summary>
        /// Loads the result of one pairing attempt on a background thread. The bool result is
        /// wrapped in a Java object so it can pass through the loader callbacks.
        /// </summary>
        public class PairLoader : CachingAsyncLoader<bool>
        {
            private readonly Bundle _args;

            public PairLoader(Context context, Bundle args) : base(context)
            {
                _args = args;
            }

            public static Bundle NewBundle(string code)
            {
                var bundle = new Bundle();
                bundle.PutString("code", code);
                return bundle;
            }

            protected override JavaObjectWrapper<bool> Load()
            {
                // If the loader runs without arguments, as when it is set up from OnCreate, no
                // pairing happens. The null it returns is ignored by OnLoadFinished.
                if (_args == null) return null;
                var code = _args.GetString("code").Trim();
                
                var addPairedDeviceCommand = ServiceLocator.Container.Resolve<IAddPairedDeviceCommand>();
                var task = addPairedDeviceCommand.Execute(code);
                // Load blocks its thread on the command and then on the sync, so the result is
                // delivered only once both finish. The sync runs only after a successful pairing.
                task.Wait();

                var success = task.Result;
                if (success)
                {
                    var syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
                    var syncTask = syncManager.Sync();
                    syncTask.Wait();
                }

                return new JavaObjectWrapper<bool>
                {
                    Obj = success
                };
            }
        }

        private EditText _pairEdit1;
        private EditText _pairEdit2;
        private EditText _pairEdit3;
        private EditText _pairEdit4;
        private EditText _pairEdit5;
        private EditText _pairEdit6;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Registering the callbacks here reconnects a recreated fragment to a loader that is
            // already running, so a pending result still arrives.
            LoaderManager.InitLoader(LoaderId, null, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_pair_code_entry, container, false);

            _pairEdit1 = view.FindViewById<EditText>(Resource.Id.pair_edit_1);
            _pairEdit1.TextChanged += EditText_TextChanged;
            _pairEdit1.KeyPress += EditText_KeyPress;

            _pairEdit2 = view.FindViewById<EditText>(Resource.Id.pair_edit_2);
            _pairEdit2.TextChanged += EditText_TextChanged;
            _pairEdit2.KeyPress += EditText_KeyPress;

            _pairEdit3 = view.FindViewById<EditText>(Resource.Id.pair_edit_3);
            _pairEdit3.TextChanged += EditText_TextChanged;
            _pairEdit3.KeyPress += EditText_KeyPress;

            _pairEdit4 = view.FindViewById<EditText>(Resource.Id.pair_edit_4);
            _pairEdit4.TextChanged += EditText_TextChanged;
            _pairEdit4.KeyPress += EditText_KeyPress;

            _pairEdit5 = view.FindViewById<EditText>(Resource.Id.pair_edit_5);
            _pairEdit5.TextChanged += EditText_TextChanged;
            _pairEdit5.KeyPress += EditText_KeyPress;

            _pairEdit6 = view.FindViewById<EditText>(Resource.Id.pair_edit_6);
            _pairEdit6.TextChanged += EditText_TextChanged;
            _pairEdit6.KeyPress += EditText_KeyPress;
            // The keyboard's action key on the last field submits the code just as the pair button
            // does.
            _pairEdit6.EditorAction += PairButton_Click;

            var pairButton = view.FindViewById<Button>(Resource.Id.pair_button);
            pairButton.Click += PairButton_Click;

            var skipButton = view.FindViewById<Button>(Resource.Id.skip_button);
            skipButton.Click += SkipButton_Click;

            return view;
        }

        /// <summary>
        /// Backspace in an already empty field clears the previous field and moves focus there, so
        /// deleting steps back through the code. Handled stays false so the field still processes
        /// the key itself.
        /// </summary>
        private void EditText_KeyPress(object sender, View.KeyEventArgs e)
        {
            var editText = (EditText) sender;

            if (e.Event.Action == KeyEventActions.Down
                && e.KeyCode == Keycode.Del
                && string.IsNullOrEmpty(editText.Text))
            {
                var prevEdit = GetPrevEditText(editText);
                if (prevEdit != null)
                {
                    prevEdit.Text = string.Empty;
                    prevEdit.RequestFocus();
                }
            }

            e.Handled = false;
        }

        private EditText GetPrevEditText(EditText editText)
        {
            if (editText == _pairEdit2) return _pairEdit1;
            if (editText == _pairEdit3) return _pairEdit2;
            if (editText == _pairEdit4) return _pairEdit3;
            if (editText == _pairEdit5) return _pairEdit4;
            if (editText == _pairEdit6) return _pairEdit5;
            return null;
        }

        private void EditText_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // If it's backspace, ignore it
            var text = e.Text.ToString();
            // The new text is empty after a deletion, so clearing a field never moves focus
            // forward.
            if (string.IsNullOrEmpty(text)) return;

            // If we have all our values, start pairing
            if (sender == _pairEdit6 && IsValidCode())
            {
                // Auto-submit happens only from the last field and only when all six fields hold a
                // digit. Otherwise typing into the last field does nothing more, because it has no
                // next field.
                Pair();
                return;
            }

            // Move to the next field
            var editText = (EditText) sender;
            var nextEdit = GetNextEditText(editText);

            // For example, typing 4 into the third field moves focus to the fourth.
            nextEdit?.RequestFocus();
        }

        private EditText GetNextEditText(EditText editText)
        {
            if (editText == _pairEdit1) return _pairEdit2;
            if (editText == _pairEdit2) return _pairEdit3;
            if (editText == _pairEdit3) return _pairEdit4;
            if (editText == _pairEdit4) return _pairEdit5;
            if (editText == _pairEdit5) return _pairEdit6;
            return null;
        }

        private bool IsValidCode()
        {
            return IsValidCode(_pairEdit1)
                   && IsValidCode(_pairEdit2)
                   && IsValidCode(_pairEdit3)
                   && IsValidCode(_pairEdit4)
                   && IsValidCode(_pairEdit5)
                   && IsValidCode(_pairEdit6);
        }

        /// <summary>
        /// A field is valid only with exactly one character that is a digit: "7" passes, while "",
        /// " 7" and "a" fail. char.IsDigit also accepts other Unicode decimal digits.
        /// </summary>
        private bool IsValidCode(EditText editText)
        {
            var value = editText.Text ?? string.Empty;
            return value.Length == 1 && char.IsDigit(value[0]);
        }

        private void PairButton_Click(object sender, System.EventArgs e)
        {
            Pair();
        }

        private void Pair()
        {
            // Pair is reached from the pair button, the last field's editor action and
            // auto-submit. The keyboard is closed first in each case.
            Activity.CloseKeyboard();

            var isValidCode = IsValidCode();

            if (!isValidCode)
            {
                var options = OptionsDialogFragment.NewInstance(
                    Activity.GetString(Resource.String.pairing_error_title),
                    Activity.GetString(Resource.String.pairing_error_message),
                    Activity.GetString(Resource.String.pairing_error_ok)
                );
                options.Show(FragmentManager, "OptionsDialogFragment");
                return;
            }

            var code = GetCode();

            var loadingText = GetString(Resource.String.pairing);
            var loadingDialog = LoadingDialogFragment.NewInstance(loadingText);
            loadingDialog.Show(FragmentManager, "LoadingDialogFragment");

            var bundle = PairLoader.NewBundle(code);

            // InitLoader would reuse an existing loader along with its old arguments, so an
            // existing loader is restarted with the new code instead.
            var loader = LoaderManager.GetLoader(LoaderId);
            if (loader == null)
                LoaderManager.InitLoader(LoaderId, bundle, this);
            else
                LoaderManager.RestartLoader(LoaderId, bundle, this);
        }

        /// <summary>
        /// Joins the six trimmed digits in field order, for example "1" through "6" into "123456".
        /// </summary>
        private string GetCode()
        {
            var sb = new StringBuilder();
            sb.Append(_pairEdit1.Text.Trim());
            sb.Append(_pairEdit2.Text.Trim());
            sb.Append(_pairEdit3.Text.Trim());
            sb.Append(_pairEdit4.Text.Trim());
            sb.Append(_pairEdit5.Text.Trim());
            sb.Append(_pairEdit6.Text.Trim());
            return sb.ToString();
        }

        private void PairSuccess()
        {
            // Destroying the loader drops its cached result, so that result is not delivered to
            // this fragment again.
            LoaderManager.DestroyLoader(LoaderId);

            if (FragmentManager.FindFragmentByTag("LoadingDialogFragment") is DialogFragment loadingDialog)
                loadingDialog.Dismiss();

            if (Activity is IPairFlowController controller)
                controller.PairConfirmation();
        }

        private void PairError()
        {
            LoaderManager.DestroyLoader(LoaderId);

            if (FragmentManager.FindFragmentByTag("LoadingDialogFragment") is DialogFragment loadingDialog)
                loadingDialog.Dismiss();

            // The failed code is wiped and focus returns to the first field, ready for all six
            // digits to be typed again.
            _pairEdit1.Text = string.Empty;
            _pairEdit2.Text = string.Empty;
            _pairEdit3.Text = string.Empty;
            _pairEdit4.Text = string.Empty;
            _pairEdit5.Text = string.Empty;
            _pairEdit6.Text = string.Empty;
            _pairEdit1.RequestFocus();

            var options = OptionsDialogFragment.NewInstance(
                Activity.GetString(Resource.String.pairing_error_title),
                Activity.GetString(Resource.String.pairing_error_code),
                Activity.GetString(Resource.String.pairing_error_ok));
            options.Show(FragmentManager, "dialog");
        }

        private void SkipButton_Click(object sender, System.EventArgs e)
        {
            if (Activity is IPairFlowController controller)
                controller.PairSkip();
        }

        public Loader OnCreateLoader(int id, Bundle args)
        {
            return new PairLoader(Activity, args);
        }

        /// <summary>
        /// PairSuccess and PairError are posted through the first field's view, so they run on the
        /// UI thread after this callback returns.
        /// </summary>
        public void OnLoadFinished(Loader loader, Object data)
        {
            // Null or other data, such as the null from a load without arguments, is ignored, and
            // the loading dialog stays as it is.
            if (!(data is JavaObjectWrapper<bool> wrapper))
                return;
            
            var success = wrapper.Obj;
            if (success)
                _pairEdit1.Post(PairSuccess);
            else
                _pairEdit1.Post(PairError);
        }

        public void OnLoaderReset(Loader loader)
        {
        }
    }
}
