/*
 * Builds the URL-encoded form bodies for registration and login. Field keys come from the aliases
 * in the registration configuration, and each optional field is sent only when its configuration
 * is not Hidden and the user supplied a value. Put joins key=value pairs with '&', so the order of
 * the Put calls sets the order of the fields in the body.
 */
using System;
using System.Net;
using System.Text;
using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Services
{
    public class UserRegistrationBuilder : IUserRegistrationBuilder
    {
        /// <summary>
        /// Appended to the date-of-birth alias to form separate year, month and day keys.
        /// </summary>
        private const string DobSuffixYear = "[dateselect_year]";
        private const string DobSuffixMonth = "[dateselect_month]";
        private const string DobSuffixDay = "[dateselect_day]";

        private readonly DateTime _defaultDob;
        private readonly IRegistrationConfiguration _config;

        public UserRegistrationBuilder(IRegistrationConfiguration config)
        {
            _config = config;
            // 1970-01-01 marks a date of birth that was never entered; a matching date is left out
            // of the body.
            _defaultDob = new DateTime(1970, 1, 1);
        }

        public string BuildRegistrationBody(RegistrationFields userData)
        {
            var regData = new StringBuilder();

            // The forename is sent twice, under the secondary alias first and then the primary
            // alias.
            Put(_config.Forename.SecondaryAlias, userData.ForenameField, regData);
            Put(_config.Forename.Alias, userData.ForenameField, regData);
            Put(_config.Surname.Alias, userData.SurnameField, regData);
            Put(_config.Email.Alias, userData.EmailField, regData);
            Put(_config.Password.Alias, userData.PasswordField, regData);
            // The confirmation goes under the password's secondary alias.
            Put(_config.Password.SecondaryAlias, userData.ConfirmField, regData);


            if (_config.ExistingCustomer.Status != FieldConfigurationStatus.Hidden)
            {
                // When shown, the field is always sent as an explicit "true" or "false"; the
                // customer type goes only with "true" and a non-empty value.
                if (userData.ExistingCustomerField)
                {
                    Put(_config.ExistingCustomer.Alias, "true", regData);
                    if (!string.IsNullOrEmpty(userData.CustomerTypeField))
                    {
                        Put(_config.CustomerType.Alias, userData.CustomerTypeField, regData);
                    }
                }
                else
                {
                    Put(_config.ExistingCustomer.Alias, "false", regData);
                }
            }

            if (_config.HearMore.Status != FieldConfigurationStatus.Hidden)
            {
                // Hear-more is sent only when true; false leaves the key out.
                if (userData.HearMoreField)
                {
                    Put(_config.HearMore.Alias, "true", regData);
                }
            }

            if (_config.Dob.Status != FieldConfigurationStatus.Hidden)
            {
                // Only the Date part is compared, so the time of day is ignored. The int overload
                // writes numbers with no leading zeros, so 1985-03-09 gives year 1985, month 3 and
                // day 9.
                if (!_defaultDob.Equals(userData.DobField.Date))
                {
                    Put(_config.Dob.Alias + DobSuffixYear, userData.DobField.Year, regData);
                    Put(_config.Dob.Alias + DobSuffixMonth, userData.DobField.Month, regData);
                    Put(_config.Dob.Alias + DobSuffixDay, userData.DobField.Day, regData);
                }
            }

            if (_config.County.Status != FieldConfigurationStatus.Hidden)
            {
                if (!string.IsNullOrEmpty(userData.CountyField))
                {
                    Put(_config.County.Alias, userData.CountyField, regData);
                }
            }

            // Address and postcode are sent only when a postcode exists; the address is then sent
            // even if empty. The postcode is repeated under the secondary alias when one is
            // configured.
            if (!string.IsNullOrEmpty(userData.PostcodeField))
            {
                Put(_config.Address.Alias, userData.AddressField, regData);
                Put(_config.Postcode.Alias, userData.PostcodeField, regData);
                if (!string.IsNullOrEmpty(_config.Postcode.SecondaryAlias))
                {
                    Put(_config.Postcode.SecondaryAlias, userData.PostcodeField, regData);
                }
            }

            if (!string.IsNullOrEmpty(userData.PhoneField))
            {
                Put(_config.Phone.Alias, userData.PhoneField, regData);
            }

            return regData.ToString();
        }

        /// <summary>
        /// Sends the email and password under the same aliases registration uses; for example an
        /// email "a@b" is written as "a%40b".
        /// </summary>
        public string BuildLoginBody(string emailAddress, string password)
        {
            var regData = new StringBuilder();

            Put(_config.Email.Alias, emailAddress, regData);
            Put(_config.Password.Alias, password, regData);

            return regData.ToString();
        }

        private static void Put(string key, string val, StringBuilder regData)
        {
            if (regData.Length > 0)
            {
                regData.Append('&');
            }
            // Only the value is encoded, not the key. WebUtility.UrlEncode turns spaces into '+',
            // and a null value gives "key=".
            regData.Append(key + "=" + WebUtility.UrlEncode(val));
        }

        private static void Put(string key, int val, StringBuilder regData)
        {
            if (regData.Length > 0)
            {
                regData.Append('&');
            }
            // Keys are not encoded, so the date-of-birth suffixes keep their square brackets as
            // they are.
            regData.Append($"{key}={val}");
        }
    }
}
