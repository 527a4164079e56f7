/*
 * Gives each registration form field as a RegistrationField, covering names, contact details, date
 * of birth, password, address and customer details.
 */
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Interfaces
{
    public interface IRegistrationConfiguration
    {
        RegistrationField Forename { get; }
        RegistrationField Surname { get; }
        RegistrationField Email { get; }
        RegistrationField Phone { get; }
        RegistrationField Dob { get; }
        RegistrationField Password { get; }
        /// <summary>
        /// The one non-field member: the minimum password length as an int.
        /// </summary>
        int PasswordMinLength { get; }
        RegistrationField Address { get; }
        RegistrationField Postcode { get; }
        RegistrationField ExistingCustomer { get; }
        RegistrationField CustomerType { get; }
        RegistrationField HearMore { get; }
        RegistrationField County { get; }
    }
}
