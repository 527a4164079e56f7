/*
 * Provides an immutable descriptor of a registration field, with one or two aliases and a status.
 * It also provides a mutable holder for the values entered across a registration form.
 */
namespace Brirolin.Shared.Models
{
    using System;

    public class RegistrationField
    {
        public string Alias { get; }
        public string SecondaryAlias { get; }
        public RegistrationStatus Status { get; }

        /// <summary>
        /// Chains to the two-argument constructor first, so Alias and Status are assigned before
        /// SecondaryAlias.
        /// </summary>
        public RegistrationField(string alias, string secondaryAlias, RegistrationStatus status) : this(alias, status)
        {
            SecondaryAlias = secondaryAlias;
        }

        /// <summary>
        /// When this constructor is called directly, SecondaryAlias stays null.
        /// </summary>
        public RegistrationField(string alias, RegistrationStatus status)
        {
            Alias  = alias;
            Status = status;
        }
    }

    public class RegistrationFields
    {
        public string ForenameField { get; set; }
        public string SurnameField { get; set; }
        public string EmailField { get; set; }
        public string PhoneField { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an unset date of birth reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime DobField { get; set; }
        public string PasswordField { get; set; }
        public string ConfirmField { get; set; }
        public string PostcodeField { get; set; }
        public string AddressField { get; set; }
        public bool   ExistingCustomerField { get; set; }
        public string CustomerTypeField { get; set; }
        public bool   HearMoreField { get; set; }
        public string CountyField { get; set; }
    }
}
