/*
 * Drives the on-device sign-up form: it builds the form from a registration configuration, checks
 * what the user typed, and submits it through a loader that runs the registration call. A button
 * click first runs ValidateData, then packs the fields into a RegistrationFields object,
 * serializes it into a Bundle and starts or restarts the loader under one fixed id. OnLoadFinished
 * posts the outcome back to the UI, where RegisterFail shows an error dialog and RegisterSuccess
 * may offer to store the email and password through the Google Play Services credentials API
 * before telling the host activity. A trailing "!!!", "***" or "###" on the email picks the
 * backend environment inside the loader, and the suffix is removed before the address is sent or
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Brirolin.Droid.Data;
using Brirolin.Droid.Extensions;
using Brirolin.Droid.Utilities;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;
using Brirolin.Shared.Models.Janrain;
using Brirolin.Shared.Services;
using Brirolin.Shared.Utilities;
using Brirolin.Shared.Validators;
using Android.App;
using Android.Content;
using Android.Gms.Auth.Api;
using Android.Gms.Auth.Api.Credentials;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Common.Data;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brirolin.Droid.Views.Onboarding
{
    /// <summary>
    /// Acts as its own picker-dialog target, loader callback owner and Google API connection
    /// listener, so results from the county and product pickers, the registration loader and the
    /// credential client all come back to this one instance.
    /// </summary>
    public class RegisterFragment : BaseFullScreenFragment, IPickerDialogCallback,
        LoaderManager.ILoaderCallbacks, GoogleApiClient.IConnectionCallbacks
    {
        /// <summary>
        /// Bundle key under which _productKey survives fragment recreation.
        /// </summary>
        private const string ProductKeyKey = "ProductKey";

        /// <summary>
        /// Each code is passed both to the picker's NewInstance and to SetTargetFragment, and
        /// OnItemSelected uses it to tell which field the chosen item belongs to.
        /// </summary>
        private const int CountyRequestCode = 1;
        private const int ProductRequestCode = 2;
        /// <summary>
        /// Marks the credential-save resolution flow so OnActivityResult can pick out its result
        /// from any other request code.
        /// </summary>
        private const int SmartLockSaveRequestCode = 666;

        /// <summary>
        /// One id serves both the empty loader set up in OnCreate and every registration run, so
        /// Init, Restart, Get and Destroy calls all refer to the same loader.
        /// </summary>
        private const int LoaderId = 1;

        private IBuildConfiguration _buildConfig;
        private IRegistrationConfiguration _registrationConfig;
        private IEmailValidator _emailValidator;
        private IPostcodeValidator _postcodeValidator;
        private IPostcodeTrim _postcodeTrim;
        private EditText _firstNameEdit;
        private ImageView _firstNameAsterisk;
        private EditText _lastNameEdit;
        private ImageView _lastNameAsterisk;
        private EditText _emailEdit;
        private ImageView _emailAsterisk;
        private EditText _passwordEdit;
        private ImageView _passwordAsterisk;
        private EditText _passwordConfirmEdit;
        private ImageView _passwordConfirmAsterisk;
        private EditText _addressEdit;
        private ImageView _addressAsterisk;
        private EditText _countyEdit;
        private ImageView _countyAsterisk;
        private EditText _postcodeEdit;
        private ImageView _postcodeAsterisk;
        private EditText _phoneEdit;
        private ImageView _phoneAsterisk;
        private TextView _customerLabel;
        private RadioGroup _customerGroup;
        private RadioButton _customerYesRadio;
        private RadioButton _customerNoRadio;
        private ImageView _customerAsterisk;
        private TextView _productLabel;
        private EditText _productEdit;
        /// <summary>
        /// Key of the chosen product, held apart from the product text because it is what gets sent
        /// as CustomerTypeField; it is null when no product is chosen or the user is not an
        /// existing customer.
        /// </summary>
        private string _productKey;
        private CheckBox _hearMoreCheck;
        private CheckBox _confirmCheck;

        /// <summary>
        /// Stays null on API 26 and above, when Play Services is unavailable, or when building it
        /// throws; every use checks for null first.
        /// </summary>
        private GoogleApiClient _client;

        public string FirstName => _firstNameEdit.Text?.Trim();
        public string LastName => _lastNameEdit.Text?.Trim();

        public string Email => _emailEdit.Text?.TrimEnd('*').TrimEnd('#').TrimEnd('!').Trim();

        /// <summary>
        /// Keeps any environment suffix so that it reaches the loader, which reads it and then
        /// strips it itself.
        /// </summary>
        public string EmailWithEnv => _emailEdit.Text?.Trim();

        /// <summary>
        /// Not trimmed, so leading or trailing spaces are kept in the submitted and stored
        /// password.
        /// </summary>
        public string Password => _passwordEdit.Text;

        public string ConfirmPassword => _passwordConfirmEdit.Text;

        public string Address => _addressEdit.Text?.Trim();

        public string County => _countyEdit.Text?.Trim();

        public string Postcode => _postcodeEdit.Text?.Trim();

        public string Product => _productEdit.Text?.Trim();

        public string PhoneNumber => _phoneEdit.Text?.Trim();



        /// <summary>
        /// Resolves every service here because OnCreateView, which runs after OnCreate, needs
        /// _registrationConfig and _buildConfig straight away.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _registrationConfig = ServiceLocator.Container.Resolve<IRegistrationConfiguration>();
            _buildConfig = ServiceLocator.Container.Resolve<IBuildConfiguration>();
            _emailValidator = ServiceLocator.Container.Resolve<IEmailValidator>();
            _postcodeValidator = ServiceLocator.Container.Resolve<IPostcodeValidator>();
            _postcodeTrim = ServiceLocator.Container.Resolve<IPostcodeTrim>();

            // With null args the loader's Load returns null, which OnLoadFinished ignores; if a
            // loader with this id already exists, LoaderManager reconnects to it and redelivers
            // its last result.
            LoaderManager.InitLoader(LoaderId, null, this);
            CreateGoogleApiClient();

            // The product text is kept by the EditText's own saved state, but the key behind it is
            // not held by any view, so it is restored here.
            if (savedInstanceState != null)
            {
               _productKey = savedInstanceState.GetString(ProductKeyKey);
            }

        }

        public override void OnStart()
        {
            base.OnStart();
            // SaveCredentials needs a connected client, so the connection is only held between
            // OnStart and OnStop.
            _client?.Connect();
        }

        public override void OnStop()
        {
            base.OnStop();
            _client?.Disconnect();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(ProductKeyKey, _productKey);
        }

        private void CreateGoogleApiClient()
        {
            // API 26 is Android 8.0, which has the system Autofill framework, so no credential
            // client is created and SaveCredentials always returns false.
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                Info("Skipping Smart Lock, using Autofill instead.");
                return;
            }

            try
            {
                // Check if Google Play Services API is available
                int servicesStatus = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Activity);
                // Without Play Services the client is left null, and registration still finishes
                // through SendRegisterSuccess.
                if (servicesStatus != ConnectionResult.Success)
                {
                    Info("Google Play Services is not available... skipping Smart Lock");
                    return;
                }

                // Only the credentials API is added; connection failures have no listener, so a
                // client that never connects simply makes SaveCredentials return false.
                _client = new GoogleApiClient.Builder(Activity)
                    .AddConnectionCallbacks(this)
                    .AddApi(Auth.CREDENTIALS_API)
                    .Build();
            }
            catch (Exception ex)
            {
                Error("Error create Google API client:");
                Error(ex.ToString());
            }
        }


        /// <summary>
        /// Only logs; SaveCredentials checks IsConnected itself at the moment of saving.
        /// </summary>
        public void OnConnected(Bundle connectionHint)
        {
            Info("GoogleApiClient connected");
        }

        public void OnConnectionSuspended(int cause)
        {
            Info($"GoogleApiClient connection suspended: {cause}");
        }

        /// <summary>
        /// Finds every view, wires up the handlers, then applies the configuration and sets the
        /// product field's enabled state to match the radio group.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_register, container, false);

            _firstNameEdit = view.FindViewById<EditText>(Resource.Id.firstNameEdit);
            _firstNameAsterisk = view.FindViewById<ImageView>(Resource.Id.firstNameAsterisk);
            _lastNameEdit = view.FindViewById<EditText>(Resource.Id.lastNameEdit);
            _lastNameAsterisk = view.FindViewById<ImageView>(Resource.Id.lastNameAsterisk);
            _emailEdit = view.FindViewById<EditText>(Resource.Id.emailEdit);
            _emailAsterisk = view.FindViewById<ImageView>(Resource.Id.emailAsterisk);
            _passwordEdit = view.FindViewById<EditText>(Resource.Id.passwordEdit);
            _passwordAsterisk = view.FindViewById<ImageView>(Resource.Id.passwordAsterisk);
            _passwordConfirmEdit = view.FindViewById<EditText>(Resource.Id.passwordConfirmEdit);
            _passwordConfirmAsterisk = view.FindViewById<ImageView>(Resource.Id.passwordConfirmAsterisk);

            _addressEdit = view.FindViewById<EditText>(Resource.Id.addressEdit);
            _addressAsterisk = view.FindViewById<ImageView>(Resource.Id.addressAsterisk);
            _countyEdit = view.FindViewById<EditText>(Resource.Id.countyEdit);
            // County is filled only from a picker: a tap or gaining focus opens the picker instead
            // of letting the user type.
            _countyEdit.Click += CountyEdit_Click;
            _countyEdit.FocusChange += CountyEdit_FocusChange;
            _countyAsterisk = view.FindViewById<ImageView>(Resource.Id.countyAsterisk);
            _postcodeEdit = view.FindViewById<EditText>(Resource.Id.postcodeEdit);
            _postcodeAsterisk = view.FindViewById<ImageView>(Resource.Id.postcodeAsterisk);

            _phoneEdit = view.FindViewById<EditText>(Resource.Id.phoneNumberEdit);
            _phoneAsterisk = view.FindViewById<ImageView>(Resource.Id.phoneNumberAsterisk);

            _customerLabel = view.FindViewById<TextView>(Resource.Id.customerLabel);
            _customerGroup = view.FindViewById<RadioGroup>(Resource.Id.customerRadioGroup);
            _customerYesRadio = view.FindViewById<RadioButton>(Resource.Id.customerYesRadio);
            // Only the Yes button is hooked, because choosing No inside the group unchecks Yes,
            // which raises the same event.
            _customerYesRadio.CheckedChange += CustomerRadio_CheckedChange;
            _customerNoRadio = view.FindViewById<RadioButton>(Resource.Id.customerNoRadio);
            _customerAsterisk = view.FindViewById<ImageView>(Resource.Id.customerAsterisk);

            _productLabel = view.FindViewById<TextView>(Resource.Id.productLabel);
            _productEdit = view.FindViewById<EditText>(Resource.Id.productEdit);
            _productEdit.Click += ProductEdit_Click;
            _productEdit.FocusChange += ProductEdit_FocusChange;

            _hearMoreCheck = view.FindViewById<CheckBox>(Resource.Id.hearMoreCheckBox);

            _confirmCheck = view.FindViewById<CheckBox>(Resource.Id.confirmCheckBox);
            // LinkMovementMethod makes the links in the spanned text clickable while the checkbox
            // stays tickable.
            _confirmCheck.Clickable = true;
            _confirmCheck.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            _confirmCheck.SetText(GetConfirmCheckText(), TextView.BufferType.Spannable);


            var registerButton = view.FindViewById<Button>(Resource.Id.registerButton);
            registerButton.Click += RegisterButton_Click;

            // Must run after every FindViewById above, since it reads and sets the visibility of
            // those views.
            ConfigureVisibleFields();

            // Applies the enabled or disabled look to the product field to match the radio state
            // the view was created with.
            if (_customerYesRadio.Checked)
            {
                EnableProductField();
            }
            else
            {
                DisableProductField();
            }

            return view;
        }

        /// <summary>
        /// Applies each field's status, then gives the IME Done action to the last visible text
        /// field in this order: first name, last name, email, password, confirm, address, county,
        /// postcode, phone.
        /// </summary>
        private void ConfigureVisibleFields()
        {
            SetVisibility(_registrationConfig.Forename.Status, _firstNameEdit, _firstNameAsterisk);
            SetVisibility(_registrationConfig.Surname.Status, _lastNameEdit, _lastNameAsterisk);
            SetVisibility(_registrationConfig.Email.Status, _emailEdit, _emailAsterisk);
            SetVisibility(_registrationConfig.Password.Status, _passwordEdit, _passwordAsterisk);
            // The confirm field has no status of its own and follows the password status.
            SetVisibility(_registrationConfig.Password.Status, _passwordConfirmEdit, _passwordConfirmAsterisk);
            SetVisibility(_registrationConfig.Address.Status, _addressEdit, _addressAsterisk);
            SetVisibility(_registrationConfig.County.Status, _countyEdit, _countyAsterisk);
            SetVisibility(_registrationConfig.Postcode.Status, _postcodeEdit, _postcodeAsterisk);
            SetVisibility(_registrationConfig.Phone.Status, _phoneEdit, _phoneAsterisk);

            SetVisibility(_registrationConfig.ExistingCustomer.Status, _customerGroup, _customerAsterisk);
            // The product label and field have no asterisk and are shown or hidden along with the
            // existing-customer question.
            _productLabel.Visibility = _registrationConfig.ExistingCustomer.Status == RegistrationStatus.Hidden
                ? ViewStates.Gone
                : ViewStates.Visible;
            _productEdit.Visibility = _registrationConfig.ExistingCustomer.Status == RegistrationStatus.Hidden
                ? ViewStates.Gone
                : ViewStates.Visible;

            // Each visible field overwrites the one before, so the last one wins; with phone
            // hidden and postcode visible, postcode gets Done.
            EditText lastVisibleEdit = null;
            if (_firstNameEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _firstNameEdit;
            }

            if (_lastNameEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _lastNameEdit;
            }

            if (_emailEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _emailEdit;
            }

            if (_passwordEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _passwordEdit;
            }

            if (_passwordConfirmEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _passwordConfirmEdit;
            }

            if (_addressEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _addressEdit;
            }

            if (_countyEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _countyEdit;
            }

            if (_postcodeEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _postcodeEdit;
            }

            if (_phoneEdit.Visibility == ViewStates.Visible)
            {
                lastVisibleEdit = _phoneEdit;
            }

            if (lastVisibleEdit != null)
            {
                lastVisibleEdit.ImeOptions = ImeAction.Done;
            }
        }

        /// <summary>
        /// Hidden removes both views from layout; Optional shows the field but makes the asterisk
        /// Invisible so it still takes up its space; any other status, including Required, shows
        /// both.
        /// </summary>
        private void SetVisibility(RegistrationStatus status, View view, ImageView asterisk)
        {
            switch (status)
            {
                case RegistrationStatus.Hidden:
                    view.Visibility = ViewStates.Gone;
                    asterisk.Visibility = ViewStates.Gone;
                    break;
                case RegistrationStatus.Optional:
                    view.Visibility = ViewStates.Visible;
                    asterisk.Visibility = ViewStates.Invisible;
                    break;
                default:
                    view.Visibility = ViewStates.Visible;
                    asterisk.Visibility = ViewStates.Visible;
                    break;
            }
        }

        /// <summary>
        /// Builds an HTML sentence from four string resources with the terms and privacy URLs as
        /// link targets, then converts it to spanned text for the checkbox.
        /// </summary>
        private ISpanned GetConfirmCheckText()
        {
            var builder = new StringBuilder();
            builder.Append(Activity.GetString(Resource.String.confirm_spans_0));
            builder.Append(" <a href=\"");
            builder.Append(_buildConfig.TermsUrl);
            builder.Append("\">");
            builder.Append(Activity.GetString(Resource.String.confirm_spans_1));
            builder.Append("</a> ");
            builder.Append(Activity.GetString(Resource.String.confirm_spans_2));
            builder.Append(" <a href=\"");
            builder.Append(_buildConfig.PrivacyUrl);
            builder.Append("\">");
            builder.Append(Activity.GetString(Resource.String.confirm_spans_3));
            builder.Append("</a>.");

            var s = builder.ToString();
            return Html.FromHtml(s);
        }

        /// <summary>
        /// Clears the text as well as dimming the field, so a product chosen before answering No is
        /// not shown afterwards.
        /// </summary>
        private void DisableProductField()
        {
            _productLabel.Alpha = 0.5f;
            _productEdit.Alpha = 0.5f;
            _productEdit.Text = null;
            _productEdit.Enabled = false;
        }

        private void EnableProductField()
        {
            _productLabel.Alpha = 1f;
            _productEdit.Alpha = 1f;
            _productEdit.Enabled = true;
        }

        /// <summary>
        /// Enables product choice only for existing customers; switching to No also drops the
        /// product key so no stale CustomerTypeField is sent.
        /// </summary>
        private void CustomerRadio_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            if (_customerYesRadio.Checked)
            {
                EnableProductField();
            }
            else
            {
                DisableProductField();
                _productKey = null;
            }
        }

        /// <summary>
        /// Reacts only when focus arrives, for example when the keyboard's Next moves onto the
        /// county field.
        /// </summary>
        private void CountyEdit_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                return;
            }

            // Moving focus off the field means the next arrival raises FocusChange again and keeps
            // the keyboard from opening for a field the user cannot type in.
            _customerGroup.RequestFocus();
            ShowCountyPicker();
        }

        private void CountyEdit_Click(object sender, EventArgs e)
        {
            ShowCountyPicker();
        }

        /// <summary>
        /// The tag lookup stops a second picker when one is already showing, such as when a tap
        /// raises both Click and FocusChange.
        /// </summary>
        private void ShowCountyPicker()
        {
            var existingPicker = FragmentManager.FindFragmentByTag("CountyPickerDialogFragment");
            if (existingPicker != null)
            {
                return;
            }

            // The current hint and text are passed so the picker can show its title and the
            // current choice.
            var dialog = CountyPickerDialogFragment.NewInstance(CountyRequestCode, _countyEdit.Hint, _countyEdit.Text);
            dialog.SetTargetFragment(this, CountyRequestCode);
            dialog.Show(FragmentManager, "CountyPickerDialogFragment");
        }

        private void ProductEdit_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                return;
            }

            _customerGroup.RequestFocus();
            ShowProductPicker();
        }

        private void ProductEdit_Click(object sender, EventArgs e)
        {
            ShowProductPicker();
        }

        private void ShowProductPicker()
        {
            var existingPicker = FragmentManager.FindFragmentByTag("ProductsPickerDialogFragment");
            if (existingPicker != null)
            {
                return;
            }

            // The product picker works like the county picker, but its title comes from a fixed
            // string resource and the chosen key is kept as well.
            var dialog = ProductPickerDialogFragment.NewInstance(ProductRequestCode, GetString(Resource.String.product), _productEdit.Text);
            dialog.SetTargetFragment(this, ProductRequestCode);
            dialog.Show(FragmentManager, "ProductsPickerDialogFragment");
        }

        /// <summary>
        /// Results are routed by request code, and a null key clears the field. For the product,
        /// the key is stored too, so clearing it also sets _productKey to null.
        /// </summary>
        void IPickerDialogCallback.OnItemSelected(int requestCode, string key, string value)
        {
            if (requestCode == CountyRequestCode)
            {
                _countyEdit.Text = key == null ? string.Empty : value;
            }
            else if (requestCode == ProductRequestCode)
            {
                _productEdit.Text = key == null ? string.Empty : value;
                _productKey = key;
            }
        }

        /// <summary>
        /// ValidateData shows its own error dialog on failure, so an invalid form does nothing more
        /// here.
        /// </summary>
        private void RegisterButton_Click(object sender, EventArgs e)
        {
            Activity.CloseKeyboard();
            var enteredCorrectData = ValidateData();
            var loadingTag = "LoadingDialogFragment";
            if (enteredCorrectData)
            {
                var message = GetString(Resource.String.registering);
                var dialog = LoadingDialogFragment.NewInstance(message);
                dialog.Show(FragmentManager, loadingTag);

                // The email keeps its environment suffix, the postcode goes through _postcodeTrim,
                // and DobField is fixed at DateTime.MinValue because the form has no date-of-birth
                // field.
                var reg = new RegistrationFields
                {
                    ForenameField = FirstName,
                    SurnameField = LastName,
                    EmailField = EmailWithEnv,
                    PhoneField = PhoneNumber,
                    DobField = DateTime.MinValue,
                    PasswordField = Password,
                    ConfirmField = ConfirmPassword,
                    AddressField = Address,
                    PostcodeField = _postcodeTrim.Execute(Postcode),
                    ExistingCustomerField = _customerYesRadio.Checked,
                    HearMoreField = _hearMoreCheck.Checked,
                    CustomerTypeField = _productKey,
                    CountyField = County
                };
                // The fields travel as JSON inside a Bundle, because loader arguments must be a
                // Bundle.
                var args = RegisterLoader.NewBundle(reg);
                // RegisterFail and RegisterSuccess destroy the loader, so the next attempt finds
                // none and calls InitLoader; if a loader still exists, such as the empty one from
                // OnCreate, RestartLoader replaces it with one built from the new args.
                var loaderFragment = LoaderManager.GetLoader(LoaderId);
                if (loaderFragment == null)
                {
                    LoaderManager.InitLoader(LoaderId, args, this);
                }
                else
                {
                    LoaderManager.RestartLoader(LoaderId, args, this);
                }
            }
        }

        public override string GetScreenName()
        {
            return "Register";
        }

        /// <summary>
        /// Called for both InitLoader and RestartLoader; args is null for the loader set up in
        /// OnCreate.
        /// </summary>
        public Android.Support.V4.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            return new RegisterLoader(Activity, args);
        }

        /// <summary>
        /// A null result, meaning no args were given, is ignored; a null response or a Code above
        /// zero counts as failure.
        /// </summary>
        public void OnLoadFinished(Android.Support.V4.Content.Loader loader, Java.Lang.Object data)
        {
            var wrapper = data as JavaObjectWrapper<RegisterResponse>;
            if (wrapper == null)
            {
                return;
            }

            var response = wrapper.Obj;
            if (response == null || response.Code > 0)
            {
                // Posting defers the work to a later message on the UI thread, outside the loader
                // callback, where showing or dismissing dialog fragments is not allowed.
                _emailEdit.Post(() => { RegisterFail(response); });
                return;
            }

            _emailEdit.Post(RegisterSuccess);
        }

        /// <summary>
        /// Destroys the loader so that it cannot deliver this failure again, then replaces the
        /// loading dialog with an error dialog.
        /// </summary>
        private void RegisterFail(RegisterResponse response)
        {
            LoaderManager.DestroyLoader(LoaderId);

            var dialog = (DialogFragment)FragmentManager.FindFragmentByTag("LoadingDialogFragment");
            dialog?.Dismiss();
            // Only a response Code of 390 has its InvalidFields turned into the message; any other
            // failure, including a null response, shows the generic register error.
            var message = response?.Code == 390 ? ExtractErrorMessage(response) : GetString(Resource.String.register_error);
            var optionsDialog = OptionsDialogFragment.NewInstance(Activity.GetString(Resource.String.dialog_error_title), message, new[] {Activity.GetString(Resource.String.dialog_option_ok)});
            optionsDialog.Show(FragmentManager, "OptionsDialogFragment");
        }

        /// <summary>
        /// Extracts error messages
        /// </summary>
        private string ExtractErrorMessage(RegisterResponse response)
        {
            try
            {
                var builder = new StringBuilder();

                // Each property's value becomes one or more lines: every element of an array, or
                // the value itself. {"email":["taken","bad"],"postcode":"invalid"} gives "taken",
                // "bad" and "invalid" on separate lines.
                foreach (JProperty keyVal in response.InvalidFields.Properties())
                {
                    if (keyVal.Value.Type == JTokenType.Array)
                    {
                        foreach (JToken token in keyVal.Value.Values())
                        {
                            string value = (string) token;
                            builder.AppendLine(value);
                        }
                    }
                    else
                    {
                        builder.AppendLine((string)keyVal.Value);
                    }
                }

                // Drops the newline left by the last AppendLine.
                return builder.ToString()?.TrimEnd('\r', '\n');
            }
            catch
            {
                // Any exception while reading InvalidFields, such as a null object or a value that
                // cannot be cast to string, falls back to the generic error.
                return GetString(Resource.String.register_error);
            }
        }

        /// <summary>
        /// Exactly one path calls SendRegisterSuccess: here when no save starts, in
        /// SaveCredentialsCallback when the save ends without a resolution, or in OnActivityResult
        /// after a resolution.
        /// </summary>
        private void RegisterSuccess()
        {
            LoaderManager.DestroyLoader(LoaderId);

            var dialog = (DialogFragment)FragmentManager.FindFragmentByTag("LoadingDialogFragment");
            dialog?.Dismiss();
            
            // A true result means the success handoff is left to the save callback.
            var isSaving = SaveCredentials();
            if (isSaving)
            {
                return;
            }
            
            SendRegisterSuccess();
        }

        /// <summary>
        /// The host activity must implement ILoginFlowController, because the cast result is used
        /// without a check.
        /// </summary>
        private void SendRegisterSuccess()
        {
            var parent = Activity as ILoginFlowController;
            parent.RegisterSuccess();
        }


        #region Save to Google API

        /// <summary>
        /// Returns true only when a save request was actually sent, which tells RegisterSuccess
        /// that the callback will finish the flow; it returns false when there is no client, the
        /// client is not connected, or the request throws.
        /// </summary>
        private bool SaveCredentials()
        {
            if (_client == null || !_client.IsConnected)
            {
                return false;
            }

            try
            {

                // Stores the stripped email, without any environment suffix, together with the
                // password as typed.
                var credential = new Credential.Builder(Email)
                    .SetPassword(Password)
                    .Build();


                // The result callback is posted to the UI thread through a view, because
                // SaveCredentialsCallback may start an activity and always ends in UI work.
                void CallBack(IResult r)
                {
                    _emailEdit.Post(() => { SaveCredentialsCallback(r); });
                }

                Auth.CredentialsApi.Save(_client, credential).SetResultCallback<IResult>(CallBack);
                return true;
            }
            catch (Exception ex)
            {
                Error("Error saving credentials to Smart Lock:");
                Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// A null result, success or a plain failure only logs and then finishes registration; a
        /// failure that has a resolution starts the system prompt and leaves finishing to
        /// OnActivityResult.
        /// </summary>
        private void SaveCredentialsCallback(IResult result)
        {
            if (result == null || result.Status == null)
            {
                Info("Unable to save credentials to Smart Lock");
            }
            else if (result.Status.IsSuccess)
            {
                Info("Credentials successfully saved to Smart Lock");
            }
            else if (result.Status.HasResolution)
            {
                // Start a resolution to save the password with Smart Lock
                Info("Starting Smart Lock resolution");
                // The result returns to this fragment's OnActivityResult with
                // SmartLockSaveRequestCode.
                StartIntentSenderForResult(result.Status.Resolution.IntentSender, SmartLockSaveRequestCode, null, 0, 0, 0, null);
                return;
            }
            else
            {
                Info("Unable to save credentials to Smart Lock - " + result.Status.StatusMessage);
            }

            SendRegisterSuccess();
        }

        /// <summary>
        /// Whether the user accepts or declines the save prompt, registration continues to
        /// SendRegisterSuccess.
        /// </summary>
        public override void OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (requestCode == SmartLockSaveRequestCode)
            {
                if (resultCode == (int)Result.Ok)
                {
                    Info("Credentials successfully saved to Smart Lock");
                }
                else
                {
                    Info("Unable to save credentials to Smart lock");
                }

                SendRegisterSuccess();
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }

        #endregion

        private void Info(string message)
        {
            Log.Info(nameof(RegisterFragment), message);
        }

        private void Error(string message)
        {
            Log.Error(nameof(RegisterFragment), message);
        }

        /// <summary>
        /// OnLoadFinished keeps no reference to the loader's data, so nothing needs to be released
        /// here.
        /// </summary>
        public void OnLoaderReset(Android.Support.V4.Content.Loader loader)
        {

        }

        /// <summary>
        /// Gathers missing required fields by their hint or label text and separate rule errors,
        /// then either returns true or shows them all in one dialog and returns false.
        /// </summary>
        private bool ValidateData()
        {
            var missingFields = new List<string>();
            var errors = new List<string>();

            if (_registrationConfig.Forename.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(FirstName))
            {
                missingFields.Add(_firstNameEdit.Hint);
            }

            if (_registrationConfig.Surname.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(LastName))
            {
                missingFields.Add(_lastNameEdit.Hint);
            }

            if (_registrationConfig.Email.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(Email))
            {
                missingFields.Add(_emailEdit.Hint);
            }

            // IsNullOrWhiteSpace means a password made only of spaces counts as missing.
            if (_registrationConfig.Password.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(Password))
            {
                missingFields.Add(_passwordEdit.Hint);
            }

            if (_registrationConfig.Password.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                missingFields.Add(_passwordConfirmEdit.Hint);
            }

            if (_registrationConfig.Address.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(Address))
            {
                missingFields.Add(_addressEdit.Hint);
            }


            if (_registrationConfig.County.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(County))
            {
                missingFields.Add(_countyEdit.Hint);
            }

            if (_registrationConfig.Postcode.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(Postcode))
            {
                missingFields.Add(_postcodeEdit.Hint);
            }

            

            // The customer question counts as missing only when it is Required and neither button
            // is checked.
            if (_registrationConfig.ExistingCustomer.Status == RegistrationStatus.Required && !_customerYesRadio.Checked && !_customerNoRadio.Checked)
            {
                missingFields.Add(_customerLabel.Text);
            }

            // A product is required whenever Yes is checked, whatever the configuration says.
            if (_customerYesRadio.Checked && string.IsNullOrWhiteSpace(Product))
            {
                missingFields.Add(_productLabel.Text);
            }

            if (_registrationConfig.Phone.Status == RegistrationStatus.Required && string.IsNullOrWhiteSpace(PhoneNumber))
            {
                missingFields.Add(_phoneEdit.Hint);
            }

            // The terms box must always be ticked, whether or not other fields are configured.
            if (!_confirmCheck.Checked)
            {
                errors.Add(GetString(Resource.String.confirm_error));
            }

            // Runs only when both password fields have text. A mismatch is reported first; only
            // matching passwords are checked for length. With a minimum of 8, "abc123" in both
            // gives the password error formatted with 8.
            if (!string.IsNullOrWhiteSpace(Password) && !string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                if (Password != ConfirmPassword)
                {
                    errors.Add(GetString(Resource.String.password_mismatch_error));
                }
                else if (Password.Length < _registrationConfig.PasswordMinLength)
                {
                    errors.Add(string.Format(GetString(Resource.String.password_error), _registrationConfig.PasswordMinLength));
                }
            }

            if (!string.IsNullOrWhiteSpace(Email))
            {
                var valid = _emailValidator.IsValid(Email);
                if (!valid)
                {
                    errors.Add(GetString(Resource.String.email_validation_error));
                }

                
            }

            // Validates the whitespace-trimmed postcode, while the submitted value also goes
            // through _postcodeTrim.
            if (!string.IsNullOrWhiteSpace(Postcode))
            {
                var isValid = _postcodeValidator.IsValid(Postcode);
                if (!isValid)
                {
                    errors.Add(GetString(Resource.String.postcode_error));
                }
            }

            if (missingFields.Count == 0 && errors.Count == 0)
            {
                return true;
            }


            // Missing fields come first under a heading, one per line; each error after that is
            // preceded by a blank line when text is already present. Missing first name plus an
            // unticked box gives: heading, first-name hint, blank line, confirm error.
            var builder = new StringBuilder();
            if (missingFields.Count > 0)
            {
                builder.AppendLine(GetString(Resource.String.missing_fields_error));
                foreach (var missingField in missingFields)
                {
                    builder.AppendLine(missingField);
                }
            }

            if (errors.Count > 0)
            {
                foreach (var error in errors)
                {
                    if (builder.Length > 0)
                    {
                        builder.AppendLine();
                    }

                    builder.AppendLine(error);
                }
            }

            
            var dialog = OptionsDialogFragment.NewInstance(Activity.GetString(Resource.String.dialog_error_title), builder.ToString(), new[] {Activity.GetString(Resource.String.dialog_option_ok)});
            dialog.Show(FragmentManager, "OptionsDialogFragment");
            return false;
        }


        /// <summary>
        /// Carries the serialized RegistrationFields from the fragment to Load and wraps the
        /// RegisterResponse so it can be returned as a Java object.
        /// </summary>
        public class RegisterLoader : CachingAsyncLoader<RegisterResponse>
        {
            private const string ArgsKey = "reg";

            private Bundle _args;

            /// <summary>
            /// The JSON string stored under ArgsKey is the only argument Load reads.
            /// </summary>
            public static Bundle NewBundle(RegistrationFields registrationFields)
            {
                var json = JsonConvert.SerializeObject(registrationFields);
                var bundle = new Bundle();
                bundle.PutString(ArgsKey, json);
                return bundle;
            }

            public RegisterLoader(Context context, Bundle args)
                : base(context)
            {
                _args = args;
            }

        
            /// <summary>
            /// Waits on each task in turn: switch environment, then register, then sync when the
            /// call succeeds. It returns null when there are no args, which OnLoadFinished treats
            /// as no result.
            /// </summary>
            protected override JavaObjectWrapper<RegisterResponse> Load()
            {
                if (_args == null)
                {
                    return null;
                }

                var arg = _args.GetString(ArgsKey);
                if (arg == null)
                {
                    return null;
                }

                var reg = JsonConvert.DeserializeObject<RegistrationFields>(arg);

                var email = reg.EmailField;
                // The environment is chosen and switched before Register is called, so the
                // registration call runs only after the provider holds the target environment.
                var checkEnvTask = CheckTargetEnvironment(email);
                checkEnvTask.Wait();

                reg.EmailField = email.TrimEnd('*').TrimEnd('#').TrimEnd('!').Trim();

                var janRainClient = ServiceLocator.Container.Resolve<IJanRainClient>();
                var registerTask = janRainClient.Register(reg);
                registerTask.Wait();
                var response = registerTask.Result;

                

                // Matches OnLoadFinished's success test: a Code of zero or below triggers the sync
                // before the result is returned.
                if (response.Code <= 0)
                {
                    var syncManager = ServiceLocator.Container.Resolve<ISyncManager>();
                    var syncTask = syncManager.Sync();
                    syncTask.Wait();
                }

                return new JavaObjectWrapper<RegisterResponse> {Obj = response};
            }

            /// <summary>
            /// Does nothing when the suffix selects the current environment; otherwise it sets the
            /// provider and awaits the auth service before returning.
            /// </summary>
            private async Task CheckTargetEnvironment(string email)
            {
                var provider = ServiceLocator.Container.Resolve<IEnvironmentProvider>();
                var currentEnv = provider.Get();
                var targetEnv = GetTargetEnvironment(email);
                if (targetEnv == currentEnv)
                {
                    return;
                }

                provider.Set(targetEnv);
                var authService = ServiceLocator.Container.Resolve<IAuthService>();
                await authService.Execute();
            }

            /// <summary>
            /// Checks the trimmed email for three-character ordinal suffixes in a fixed order:
            /// "x!!!" gives Staging, "x***" Preprod, "x###" Demo, and anything else, including
            /// "x!!", gives Production.
            /// </summary>
            private EnvironmentEnum GetTargetEnvironment(string email)
            {
                var trimmed = email.Trim();
                if (trimmed.EndsWith("!!!", StringComparison.Ordinal))
                {
                    return EnvironmentEnum.Staging;
                }

                if (trimmed.EndsWith("***", StringComparison.Ordinal))
                {
                    return EnvironmentEnum.Preprod;
                }

                if (trimmed.EndsWith("###", StringComparison.Ordinal))
                {
                    return EnvironmentEnum.Demo;
                }

                return EnvironmentEnum.Production;
            }
        }


    }
}
