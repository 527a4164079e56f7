/*
 * Answers whether a given postcode string is valid.
 */
namespace Brirolin.Shared.Interfaces
{
    public interface IPostcodeValidator
    {
        bool IsValid(string postcode);
    }
}
