/*
 * Janrain capture and engage settings: form names, locale, flow, domain, client and app
 * identifiers, and sign-in type. All of them are settable, alongside a read-only Payload.
 */
using Brirolin.Shared.Enums;

namespace Brirolin.Shared.Interfaces
{
    public interface IJanrainConfig
    {
        /// <summary>
        /// Payload is typed object, so callers cast or serialise it themselves.
        /// </summary>
        object Payload { get; }

        string CaptureLocale { get; set; }
        string CaptureSignInFormName { get; set; }
        /// <summary>
        /// Sign-in type uses the nested SharedEnums.TraditionalSignInType enum rather than a
        /// string.
        /// </summary>
        SharedEnums.TraditionalSignInType CaptureTraditionalSignInType { get; set; }
        string CaptureSocialRegistrationFormName { get; set; }
        string CaptureTraditionalRegistrationFormName { get; set; }
        string EditProfileFormName { get; set; }
        bool EnableThinRegistration { get; set; }
        string ForgottenPasswordFormName { get; set; }
        string ResendEmailVerificationFormName { get; set; }
        string EngageAppId { get; set; }
        string CaptureDomain { get; set; }
        string CaptureClientId { get; set; }
        string CaptureAppId { get; set; }
        string CaptureFlowName { get; set; }
    }
}
