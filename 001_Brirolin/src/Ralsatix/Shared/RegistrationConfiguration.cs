using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Ralsatix.Shared
{
    public class RegistrationConfiguration : IRegistrationConfiguration
    {
        #region Construction

        /// <summary>
        ///  Creates a new instance of <see cref="RegistrationConfiguration"/> 
        ///  for a package where we want to mimick the registration behaviour
        /// of Ralsatix.
        /// </summary>
        public RegistrationConfiguration()
        {
            // Excluded fields keep their keys, so switching one on later is a status change only.
            // The forename is sent with a second key, so the display name is filled from the same
            // input.
            Forename = new RegistrationField("traditionalRegistration_firstName", "displayName", RegistrationStatus.Required);
            // The surname is excluded here, so only the forename identifies the user by name.
            Surname = new RegistrationField("traditionalRegistration_lastName", RegistrationStatus.Excluded);
            Email = new RegistrationField("traditionalRegistration_emailAddress", RegistrationStatus.Required);
            // The second key is the confirmation field, so the password goes out under both keys.
            Password = new RegistrationField("traditionalRegistration_password", "traditionalRegistration_passwordConfirm", RegistrationStatus.Required);
            HearMore = new RegistrationField("traditionalRegistration_emailPreferences", RegistrationStatus.Optional);
            // Unlike the other keys, this one has no "traditionalRegistration_" prefix, so it must
            // be kept exactly as the form expects.
            ExistingCustomer = new RegistrationField("ralsatixCustomer", RegistrationStatus.Required);
            CustomerType = new RegistrationField("traditionalRegistration_ralsatixProduct", RegistrationStatus.Optional);

            // The second argument is the date format, so a birthday of 5 March 1990 would be sent
            // as "1990-03-05" if this field were enabled.
            Dob = new RegistrationField("traditionalRegistration_birthday", "yyyy-MM-dd", RegistrationStatus.Excluded);

            // The second key is the primary-address field, so the first address line is sent under
            // both keys.
            Address = new RegistrationField("traditionalRegistration_address1", "traditionalRegistration_primaryAddress", RegistrationStatus.Excluded);
            Postcode = new RegistrationField("traditionalRegistration_eircode", RegistrationStatus.Excluded);
            Phone = new RegistrationField("traditionalRegistration_phone", RegistrationStatus.Excluded);

            // County is the only location field required here, while postcode, address and phone
            // are all excluded.
            County = new RegistrationField("countyCode", RegistrationStatus.Required);
        }
        #endregion

        #region IRegistrationConfiguration Interface

        /// <summary>
        /// Forename / First Name field Description
        /// </summary>
        public RegistrationField Forename { get; }

        /// <summary>
        /// Surname / Last name field Description
        /// </summary>
        public RegistrationField Surname { get; }

        /// <summary>
        /// Email field Description
        /// </summary>
        public RegistrationField Email { get; }

        /// <summary>
        /// Phone field Description
        /// </summary>
        public RegistrationField Phone { get; }

        /// <summary>
        /// Dob == Date of binrth field Description
        /// </summary>
        public RegistrationField Dob { get; }

        /// <summary>
        /// Password field Description
        /// </summary>
        public RegistrationField Password { get; }

        /// <summary>
        /// Minimum password length Description
        /// </summary>
        public int PasswordMinLength => 6;

        /// <summary>
        /// Primary contact Address Description
        /// </summary>

        public RegistrationField Address { get; }

        /// <summary>
        /// Postcoderegistration field description
        /// </summary>
        public RegistrationField Postcode { get; }

        /// <summary>
        /// Existing customer field description
        /// </summary>
        public RegistrationField ExistingCustomer { get; }

        /// <summary>
        /// Customer type field description
        /// </summary>
        public RegistrationField CustomerType { get; }

        /// <summary>
        /// Hear More
        /// </summary>
        public RegistrationField HearMore { get; }
        /// <summary>
        /// The county to associate with everything
        /// </summary>
        public RegistrationField County { get; }
        #endregion
    }
}
