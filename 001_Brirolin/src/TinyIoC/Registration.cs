/*
 * Wraps TinyIoCContainer.RegisterOptions behind IRegistration, passing each lifetime choice
 * straight to the container's options object.
 */
using System;
using Brirolin.Shared.Utilities;

namespace TinyIoC
{
    public class Registration : IRegistration
    {
        private readonly TinyIoCContainer.RegisterOptions _options;

        public Registration(TinyIoCContainer.RegisterOptions options)
        {
            // Null is rejected here, so AsSingleton and AsMultiInstance can use _options without
            // checking it.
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
