/*
 * Wraps TinyIoCContainer.MultiRegisterOptions behind IRegistration, passing the singleton and
 * multi-instance lifetime calls straight through.
 */
using System;
using Brirolin.Shared.Utilities;

namespace TinyIoC
{
    public class MultiRegistration : IRegistration
    {
        private readonly TinyIoCContainer.MultiRegisterOptions _options;

        public MultiRegistration(TinyIoCContainer.MultiRegisterOptions options)
        {
            // Rejecting null here lets both forwarding methods use _options without a check of
            // their own.
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            _options = options;
        }

        public void AsMultiInstance()
        {
            _options.AsMultiInstance();
        }

        public void AsSingleton()
        {
            _options.AsSingleton();
        }
    }
}
