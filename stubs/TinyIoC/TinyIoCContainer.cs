// Stand-in for the TinyIoC container (TinyIoCContainer, its RegisterOptions and
// MultiRegisterOptions, and ResolveOptions): a small working replacement written from the callers
// in 001_Brirolin/src/TinyIoC. It registers types and instances, injects constructors (the
// greediest one whose parameters all resolve), keeps singleton or multi-instance lifetimes,
// constructs unregistered concrete classes and builds up properties.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    /// <summary>
    /// Options for BuildUp; this container has none to choose.
    /// </summary>
    public sealed class ResolveOptions
    {
        public static ResolveOptions Default { get; } = new ResolveOptions();
    }

    public sealed class TinyIoCContainer
    {
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        private readonly SafeDictionary<Type, Entry> _registrations = new SafeDictionary<Type, Entry>();

        /// <summary>
        /// A type registration defaults to singleton, as in TinyIoC for interface to implementation
        /// pairs; AsMultiInstance makes each resolve build a new object.
        /// </summary>
        public RegisterOptions Register<RegisterType, RegisterImplementation>()
            where RegisterType : class
            where RegisterImplementation : class, RegisterType
        {
            // Concrete-to-concrete registrations also start as singleton here; TinyIoC gives those
            // a multi-instance lifetime unless AsSingleton is called.
            var entry = new Entry { ImplementationType = typeof(RegisterImplementation), Singleton = true };
            _registrations[typeof(RegisterType)] = entry;
            return new RegisterOptions(entry);
        }

        public RegisterOptions Register<RegisterType>(RegisterType instance)
            where RegisterType : class
        {
            var entry = new Entry { Instance = instance, IsInstance = true };
            _registrations[typeof(RegisterType)] = entry;
            return new RegisterOptions(entry);
        }

        /// <summary>
        /// The types are resolved together by Resolve of IEnumerable of ResolveType.
        /// </summary>
        public MultiRegisterOptions RegisterMultiple<ResolveType>(IEnumerable<Type> implementationTypes)
        {
            var entries = implementationTypes.Select(t => new Entry { ImplementationType = t, Singleton = true }).ToList();
            // No check is made on the types; TinyIoC throws ArgumentException when a type is not
            // assignable to ResolveType or appears twice, while this stub keeps duplicates.
            _registrations[typeof(IEnumerable<ResolveType>)] = new Entry { ElementType = typeof(ResolveType), Multiple = entries };
            return new MultiRegisterOptions(entries);
        }

        public ResolveType Resolve<ResolveType>()
            where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public void BuildUp(object input)
        {
            BuildUp(input, ResolveOptions.Default);
        }

        /// <summary>
        /// Fills each public writable property that is still null and whose type is registered.
        /// </summary>
        public void BuildUp(object input, ResolveOptions resolveOptions)
        {
            var properties = input.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.SetMethod.IsPublic && p.GetIndexParameters().Length == 0);
            foreach (var property in properties)
            {
                // Only registered property types are filled here; TinyIoC's BuildUp also tries
                // unregistered reference types and skips any that fail to resolve, whereas a
                // failure here throws out of BuildUp.
                if (_registrations.TryGetValue(property.PropertyType, out _) && property.GetValue(input) == null)
                {
                    property.SetValue(input, Resolve(property.PropertyType));
                }
            }
        }

        private object Resolve(Type type)
        {
            if (_registrations.TryGetValue(type, out var entry))
            {
                return Get(entry);
            }

            if (!IsConstructable(type))
            {
                // This stub throws InvalidOperationException where TinyIoC throws
                // TinyIoCResolutionException, and it does not build an unregistered IEnumerable or
                // Func automatically, though TinyIoC does.
                throw new InvalidOperationException("Unable to resolve type: " + type.FullName);
            }

            return Construct(type);
        }

        private object Get(Entry entry)
        {
            if (entry.Multiple != null)
            {
                var items = Array.CreateInstance(entry.ElementType, entry.Multiple.Count);
                for (int i = 0; i < items.Length; i++)
                {
                    items.SetValue(Get(entry.Multiple[i]), i);
                }
                return items;
            }

            if (entry.IsInstance)
            {
                return entry.Instance;
            }

            if (!entry.Singleton)
            {
                return Construct(entry.ImplementationType);
            }

            lock (entry)
            {
                if (entry.Instance == null)
                {
                    entry.Instance = Construct(entry.ImplementationType);
                }
                return entry.Instance;
            }
        }

        private object Construct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, new HashSet<Type> { type })));
            if (constructor == null)
            {
                throw new InvalidOperationException("No constructor of " + type.FullName + " can be resolved");
            }

            var args = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType, new HashSet<Type> { type }) ? p.DefaultValue : Resolve(p.ParameterType))
                .ToArray();
            return constructor.Invoke(args);
        }

        private bool CanResolve(Type type, HashSet<Type> visiting)
        {
            if (_registrations.TryGetValue(type, out _))
            {
                return true;
            }

            // A type already being built further up the chain is a cycle, not a dependency.
            if (!IsConstructable(type) || !visiting.Add(type))
            {
                return false;
            }

            var result = type.GetConstructors().Any(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, visiting)));
            visiting.Remove(type);
            return result;
        }

        private static bool IsConstructable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        internal sealed class Entry
        {
            public Type ImplementationType;
            public bool Singleton;
            public bool IsInstance;
            public object Instance;
            public Type ElementType;
            public List<Entry> Multiple;
        }

        public sealed class RegisterOptions
        {
            private readonly Entry _entry;

            internal RegisterOptions(Entry entry)
            {
                _entry = entry;
            }

            /// <summary>
            /// A registered instance keeps being returned whichever lifetime is asked for.
            /// </summary>
            public RegisterOptions AsSingleton()
            {
                _entry.Singleton = true;
                return this;
            }

            public RegisterOptions AsMultiInstance()
            {
                _entry.Singleton = false;
                return this;
            }
        }

        public sealed class MultiRegisterOptions
        {
            private readonly List<Entry> _entries;

            internal MultiRegisterOptions(List<Entry> entries)
            {
                _entries = entries;
            }

            public MultiRegisterOptions AsSingleton()
            {
                _entries.ForEach(e => e.Singleton = true);
                return this;
            }

            public MultiRegisterOptions AsMultiInstance()
            {
                _entries.ForEach(e => e.Singleton = false);
                return this;
            }
        }
    }
}
