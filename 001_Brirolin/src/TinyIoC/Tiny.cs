/*
 * Implements the application's IIoC abstraction by forwarding every call to the static
 * TinyIoCContainer.Current. The registration methods wrap the container's options in Registration
 * or MultiRegistration, so callers choose singleton or multi-instance lifetime through
 * IRegistration alone. All state lives in that shared container, so separate Tiny instances see
 * the same registrations, and anything registered through one instance resolves through any other.
 */
using Brirolin.Shared.Utilities;

namespace TinyIoC
{
    public class Tiny : Brirolin.Shared.Utilities.IIoC
    {
        public void BuildUp(object input, ResolveOptions resolveOptions)
        {
            TinyIoCContainer.Current.BuildUp(input, resolveOptions);
        }

        public void BuildUp(object input)
        {
            TinyIoCContainer.Current.BuildUp(input);
        }

        public Brirolin.Shared.Utilities.IRegistration Register<RegisterType, RegisterImplementation>()
            where RegisterType : class where RegisterImplementation : class, RegisterType
        {
            TinyIoCContainer.RegisterOptions options = TinyIoCContainer.Current.Register<RegisterType, RegisterImplementation>();
            return new Registration(options);
        }

        public Brirolin.Shared.Utilities.IRegistration Register<RegisterType>(RegisterType instance)
            where RegisterType : class
        {
            TinyIoCContainer.RegisterOptions options = TinyIoCContainer.Current.Register<RegisterType>(instance);
            return new Registration(options);
        }

        /// <summary>
        /// Each type in types is registered against ResolveType, and the returned MultiRegistration
        /// applies one lifetime choice to the whole set.
        /// </summary>
        public Brirolin.Shared.Utilities.IRegistration RegisterMultiple<ResolveType>(System.Collections.Generic.IEnumerable<System.Type> types)
                    where ResolveType : class
        {
            TinyIoCContainer.MultiRegisterOptions options = TinyIoCContainer.Current.RegisterMultiple<ResolveType>(types);
            return new MultiRegistration(options);
        }

        /// <summary>
        /// Nothing is caught here, so a resolution failure reaches the caller as the container's
        /// own exception.
        /// </summary>
        public ResolveType Resolve<ResolveType>()
            where ResolveType : class
        {
            return TinyIoCContainer.Current.Resolve<ResolveType>();
        }
    }
}
