using System;
using System.Collections.Generic;

namespace Brirolin.Shared.Utilities
{
    /// <summary>
    /// Container wrapper; BuildUp fills dependencies on an instance already created.
    /// </summary>
    public interface IIoC
    {
        void BuildUp(object input);

        /// <summary>
        /// Register a type/implementation pair to be resolved later via Resolve
        /// 
        /// For example var myInstance = ioc.Register(ISomeInterface-IOC Shared  Utilities, SomeImplementation-ProjectTwo)
        /// </summary>
        /// <typeparam name="RegisterType">The type to register. Resolution will be done against this type. This is usually an Interface type.</typeparam>
        /// <typeparam name="RegisterImplementation">The Implementation for the type to register. Resolution will return an instance of this type. The implementation type must be, or derive from the type being registered.</typeparam>
        /// <returns></returns>
        IRegistration Register<RegisterType, RegisterImplementation>() where RegisterType : class
                                                                       where RegisterImplementation : class, RegisterType;

        /// <summary>
        /// Register an instance of a type to be resolved later via Resolve
        /// 
        /// For example var myInstance = ioc.Register(new SomeImplementation()) 
        /// </summary>
        /// <typeparam name="RegisterType">The type to register. Resolution will be done against this type. This is usually an Interface type.</typeparam>
        /// <param name="instance">The instance to register for the type</param>
        /// <returns></returns>
        IRegistration Register<RegisterType>(RegisterType instance)
            where RegisterType : class;


        /// <summary>
        /// Register a type to be resolved multiple times during Resolve call
        /// Resolution of the type is done at the time of Resolve call
        /// </summary>
        /// <typeparam name="ResolveType">Resolve type.</typeparam>
        /// <param name="types">Collection of types that will be resolved during call to Resolve</param>
        /// <returns></returns>
        IRegistration RegisterMultiple<ResolveType>(IEnumerable<Type> types)
            where ResolveType : class;

        /// <summary>
        /// Retrieves a registered type instance based on the interface type passed in.
        /// To use it's value must have been registered prior using the Register function.
        /// </summary>
        /// <typeparam name="ResolveType">The interface type to resolve. Usually an interface type.</typeparam>

        /// <returns>Resolve's type is implementation of ResolveType.</returns>
        ResolveType Resolve<ResolveType>()
            where ResolveType : class;

    }
}
