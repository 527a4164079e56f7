/*
 * Holds the form, flow, flow version and client id strings used for registration, login and
 * forgot-password requests. Nothing in this class sets or checks them, so all start as null.
 */
namespace Brirolin.Shared.Models.Janrain
{
    public class JrConfiguration
    {
        public string RegistrationFormValue { get; set; }

        public string RegistrationFlowValue { get; set; }

        public string RegistrationFlowVersionValue { get; set; }

        public string LoginFormValue { get; set; }

        public string LoginFlowValue { get; set; }

        public string ForgotPasswordFormValue { get; set; }

        public string ForgotPasswordFlowValue { get; set; }

        public string ClientIdValue { get; set; }
    }
}
