/*
 * Answers whether a given email address string is valid.
 */
namespace Brirolin.Shared.Validators
{
    public interface IEmailValidator
    {
        bool IsValid(string email);
    }
}
