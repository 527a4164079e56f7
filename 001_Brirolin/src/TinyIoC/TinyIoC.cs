#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;

#endregion

#pragma warning disable 0169
#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 1571

// ReSharper disable UnusedTypeParameter
// ReSharper disable InconsistentNaming
namespace TinyIoC
{
#if TINYIOC_INTERNAL

    internal
#else
    public
#endif
        class SafeDictionary<TKey, TValue> : IDisposable
    {
        private readonly ReaderWriterLockSlim _padlock = new ReaderWriterLockSlim();
        private readonly Dictionary<TKey, TValue> _Dictionary = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
		    set
            {
                _padlock.EnterWriteLock();
                try
                {
	                TValue d;
	                if (_Dictionary.TryGetValue(key, out d))
	                {
		                var disposable = d as IDisposable;
		                disposable?.Dispose();
	                }

	                _Dictionary[key] = value;
                }
                finally
                {
                    _padlock.ExitWriteLock();
                }
            }
        }

	    public bool TryGetValue(TKey key, out TValue value)
        {
            _padlock.EnterReadLock();
            try
            {
                return _Dictionary.TryGetValue(key, out value);
            }
            finally
            {
                _padlock.ExitReadLock();
            }
        }

        public bool Remove(TKey key)
        {
            _padlock.EnterWriteLock();
            try
            {
                return _Dictionary.Remove(key);
            }
            finally
            {
                _padlock.ExitWriteLock();
            }
        }
        public void Clear()
        {
            _padlock.EnterWriteLock();
            try
            {
                _Dictionary.Clear();
            }
            finally
            {
                _padlock.ExitWriteLock();
            }
        }

	    public IEnumerable<TKey> Keys
        {
            get
            {
                _padlock.EnterReadLock();
                try
                {
                    return new List<TKey>(_Dictionary.Keys);
                }
                finally
                {
                    _padlock.ExitReadLock();
                }
            }
        }

        public void Dispose()
        {
            _padlock.EnterWriteLock();
            try
            {
                foreach (var d in _Dictionary.Values.Where(item => item is IDisposable).Select(item => item as IDisposable)) 
	                d.Dispose();
            }
            finally
            {
                _padlock.ExitWriteLock();
            }

            GC.SuppressFinalize(this);
        }
    }
}
namespace TinyIoC
{
#if TINYIOC_INTERNAL
    internal
#else
    public
#endif
        static class AssemblyExtensions
    {
        public static Type[] SafeGetTypes(this Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (FileNotFoundException)
            {
                return new Type[] { };
            }
            catch (NotSupportedException)
            {
                return new Type[] { };
            }
            catch (ReflectionTypeLoadException e)
            {
                return (from t in e.Types where t != null select t).ToArray();
            }
        }
    }
}
namespace TinyIoC
{
    [Serializable]
#if TINYIOC_INTERNAL

    internal
#else
    public
#endif
        class TinyIoCAutoRegistrationException : Exception
    {
        private const string ERROR_TEXT = "Duplicate implementation of type {0} found ({1}).";

        public TinyIoCAutoRegistrationException(Type registerType, IEnumerable<Type> types)
            : base(String.Format(ERROR_TEXT, registerType, GetTypesString(types)))
        {
        }

        public TinyIoCAutoRegistrationException(Type registerType, IEnumerable<Type> types, Exception innerException)
            : base(String.Format(ERROR_TEXT, registerType, GetTypesString(types)), innerException)
        {
        }

#if !SILVERLIGHT && !PocketPC 
// ReSharper disable once RedundantArgumentDefaultValue
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
#endif
        protected TinyIoCAutoRegistrationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        private static string GetTypesString(IEnumerable<Type> types)
        {
            var typeNames = from type in types select type.FullName;
            return String.Join(",", typeNames.ToArray());
        }
    }
}
namespace TinyIoC
{
#if TINYIOC_INTERNAL

    internal
#else
    public
#endif
sealed class NamedParameterOverloads : Dictionary<string, object>
    {
	    public static NamedParameterOverloads FromIDictionary(IDictionary<string, object> data)
        {
			return data as NamedParameterOverloads ??
                   new NamedParameterOverloads(data);
        }

        public NamedParameterOverloads()
        {
        }

        public NamedParameterOverloads(IDictionary<string, object> data)
            : base(data)
        {
        }
	    private static readonly NamedParameterOverloads _Default = new NamedParameterOverloads();
        public static NamedParameterOverloads Default { get { return _Default; } }
    }
}
