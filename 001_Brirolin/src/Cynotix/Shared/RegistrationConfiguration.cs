using Brirolin.Shared.Interfaces;
using Brirolin.Shared.Models;

namespace Cynotix.Shared
{
    /// <summary>
    /// Registration configuration - configures the registration process
    /// </summary>
    public class RegistrationConfiguration : IRegistrationConfiguration
    {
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
        public int PasswordMinLength { get { return 6; } }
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

        /// <summary>
        /// Creates a new instance of <see cref="RegistrationConfiguration"/> 
        /// for a package where we want to mimick the registration behaviour
        /// of Cynotix.
        /// </summary>
        public RegistrationConfiguration()
        {
            // Display name is sent under its own prefixed key, unlike the Ralsatix package.
            Forename = new RegistrationField("traditionalRegistration_firstName", "traditionalRegistration_displayName", RegistrationStatus.Required);
            Surname = new RegistrationField("traditionalRegistration_lastName", RegistrationStatus.Required);
            Email = new RegistrationField("traditionalRegistration_emailAddress", RegistrationStatus.Required);
            Password = new RegistrationField("traditionalRegistration_password", "traditionalRegistration_passwordConfirm", RegistrationStatus.Required);
            HearMore = new RegistrationField("traditionalRegistration_emailPreferences", RegistrationStatus.Optional);
            // The existing-customer field is required, while the customer-type field is optional.
            ExistingCustomer = new RegistrationField("traditionalRegistration_cynotixCustomerCollection", RegistrationStatus.Required);
            CustomerType = new RegistrationField("traditionalRegistration_cynotixProduct", RegistrationStatus.Optional);

            // Excluded fields use an empty key, so enabling one also needs a real key.
            Dob = new RegistrationField("", RegistrationStatus.Excluded);

            Address = new RegistrationField("", RegistrationStatus.Excluded);
            // Postcode is required here instead of county, so the region comes from the postcode.
            Postcode = new RegistrationField("traditionalRegistration_zip", RegistrationStatus.Required);
            Phone = new RegistrationField("", RegistrationStatus.Excluded);

            County = new RegistrationField("", RegistrationStatus.Excluded);
        }
    }
}
