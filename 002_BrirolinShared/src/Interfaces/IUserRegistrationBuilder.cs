/*
 * Builds request body strings: registration from RegistrationFields, login from an email and
 * password.
 */
using Brirolin.Shared.Models;

namespace Brirolin.Shared.Interfaces
{
    public interface IUserRegistrationBuilder
    {
		string BuildRegistrationBody(RegistrationFields userData);

        string BuildLoginBody(string emailAddress, string password);
    }
}
