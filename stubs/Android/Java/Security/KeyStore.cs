// Stand-in for Java.Security (keys, KeyStore, KeyPairGenerator, SecureRandom), Java.Security.Cert
// and Java.Security.Spec of Mono.Android. "AndroidKeyStore" keeps its keys in a file under the
// app's data dir (or in memory when there is none); "PKCS12" stores load through .NET.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Android.Runtime;
using Java.Security.Cert;
using Java.Security.Spec;
using Javax.Crypto;
using Javax.Crypto.Spec;

namespace Java.Security
{
    public interface IKey : Java.IO.ISerializable
    {
    }

    public interface IPrivateKey : IKey
    {
    }

    public interface IPublicKey : IKey
    {
    }

    public class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException()
        {
        }

        public GeneralSecurityException(string message) : base(message)
        {
        }

        public GeneralSecurityException(string message, System.Exception inner) : base(message, inner)
        {
        }
    }

    public class KeyStoreException : GeneralSecurityException
    {
        public KeyStoreException(string message) : base(message)
        {
        }
    }

    internal sealed class RsaPublicKey : Java.Lang.Object, IPublicKey
    {
        public RsaPublicKey(RSA rsa)
        {
            Rsa = rsa;
        }

        public RSA Rsa { get; }
    }

    internal sealed class RsaPrivateKey : Java.Lang.Object, IPrivateKey
    {
        public RsaPrivateKey(RSA rsa)
        {
            Rsa = rsa;
        }

        public RSA Rsa { get; }
    }

    public sealed class KeyPair : Java.Lang.Object
    {
        public KeyPair(IPublicKey publicKey, IPrivateKey privateKey)
        {
            Public = publicKey;
            Private = privateKey;
        }

        public IPublicKey Public { get; }

        public IPrivateKey Private { get; }
    }

    public abstract class KeyPairGeneratorSpi : Java.Lang.Object
    {
    }

    public class KeyPairGenerator : KeyPairGeneratorSpi
    {
        readonly string _provider;
        string _alias;

        KeyPairGenerator(string provider)
        {
            _provider = provider;
        }

        public static KeyPairGenerator GetInstance(string algorithm, string provider)
        {
            // Only RSA is offered, though Android also generates EC keys through this same call.
            if (!string.Equals(algorithm, "RSA", StringComparison.OrdinalIgnoreCase))
            {
                throw new GeneralSecurityException(algorithm + " KeyPairGenerator not available");
            }
            return new KeyPairGenerator(provider);
        }

        public void Initialize(IAlgorithmParameterSpec spec)
        {
            // Only the alias is read from the spec; Android's KeyPairGeneratorSpec also sets key
            // size, subject, serial number and validity dates, and those are ignored here.
            _alias = (spec as Android.Security.KeyPairGeneratorSpec)?.Alias;
        }

        public KeyPair GenerateKeyPair()
        {
            var rsa = RSA.Create(2048);
            if (_provider == AndroidKeyStore.Name && _alias != null)
            {
                // The private key is written out as PKCS#8 bytes, whereas Android keeps
                // AndroidKeyStore keys in the platform keystore, not in app files.
                AndroidKeyStore.Put(_alias, "P", rsa.ExportPkcs8PrivateKey());
            }
            return new KeyPair(new RsaPublicKey(rsa), new RsaPrivateKey(rsa));
        }
    }

    public sealed class SecureRandom : Java.Lang.Object
    {
        public void NextBytes(byte[] bytes)
        {
            RandomNumberGenerator.Fill(bytes);
        }
    }

    public class KeyStore : Java.Lang.Object
    {
        readonly string _type;

        KeyStore(string type)
        {
            _type = type;
        }

        internal X509Certificate2Collection Pkcs12Certificates { get; private set; }

        public static KeyStore GetInstance(string type)
        {
            if (type != AndroidKeyStore.Name && !string.Equals(type, "PKCS12", StringComparison.OrdinalIgnoreCase))
            {
                throw new KeyStoreException(type + " not found");
            }
            return new KeyStore(type);
        }

        public void Load(ILoadStoreParameter param)
        {
            if (_type != AndroidKeyStore.Name)
            {
                Pkcs12Certificates = new X509Certificate2Collection();
            }
        }

        public void Load(Stream stream, char[] password)
        {
            if (_type == AndroidKeyStore.Name)
            {
                return;
            }
            // A null stream fails here, while Java's load(null, password) creates an empty store.
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            try
            {
                Pkcs12Certificates = X509CertificateLoader.LoadPkcs12Collection(bytes.ToArray(), new string(password));
            }
            catch (CryptographicException ex)
            {
                throw new Java.IO.IOException(ex.Message, ex);
            }
        }

        /// <summary>
        /// No prior Load is needed here, unlike Java, which throws KeyStoreException for an
        /// unloaded store; a PKCS12 store always answers false.
        /// </summary>
        public bool ContainsAlias(string alias)
        {
            return _type == AndroidKeyStore.Name && AndroidKeyStore.Get(alias) != null;
        }

        public IEntry GetEntry(string alias, IProtectionParameter protection)
        {
            // A PKCS12 store gives null for every alias here, though Java returns its entries.
            var stored = _type == AndroidKeyStore.Name ? AndroidKeyStore.Get(alias) : null;
            if (stored == null)
            {
                return null;
            }
            if (stored.Item1 == "S")
            {
                return new SecretKeyEntry(new SecretKeySpec(stored.Item2, "AES"));
            }
            var rsa = RSA.Create();
            rsa.ImportPkcs8PrivateKey(stored.Item2, out _);
            // The certificate only exposes the public key, whereas Android returns a self-signed
            // X.509 certificate for a generated pair.
            return new PrivateKeyEntry(new RsaPrivateKey(rsa), new RsaCertificate(new RsaPublicKey(rsa)));
        }

        public interface IEntry : IJavaObject
        {
        }

        public interface ILoadStoreParameter : IJavaObject
        {
        }

        public interface IProtectionParameter : IJavaObject
        {
        }

        public sealed class PrivateKeyEntry : Java.Lang.Object, IEntry
        {
            internal PrivateKeyEntry(IPrivateKey privateKey, Certificate certificate)
            {
                PrivateKey = privateKey;
                Certificate = certificate;
            }

            public Certificate Certificate { get; }

            public IPrivateKey PrivateKey { get; }
        }

        public sealed class SecretKeyEntry : Java.Lang.Object, IEntry
        {
            internal SecretKeyEntry(ISecretKey secretKey)
            {
                SecretKey = secretKey;
            }

            public ISecretKey SecretKey { get; }
        }

        sealed class RsaCertificate : Certificate
        {
            readonly IPublicKey _publicKey;

            public RsaCertificate(IPublicKey publicKey)
            {
                _publicKey = publicKey;
            }

            public override IPublicKey PublicKey => _publicKey;
        }
    }

    /// <summary>The "AndroidKeyStore" provider: alias -> (kind, key bytes), kept in the app's data dir.</summary>
    internal static class AndroidKeyStore
    {
        public const string Name = "AndroidKeyStore";
        static readonly object _lock = new object();
        static Dictionary<string, Tuple<string, byte[]>> _entries;

        static string FilePath => AndroidStandIn.Platform.DataDir == null ? null : Path.Combine(AndroidStandIn.Platform.DataDir, "AndroidKeyStore.txt");

        public static Tuple<string, byte[]> Get(string alias)
        {
            lock (_lock)
            {
                Entries().TryGetValue(alias, out var entry);
                return entry;
            }
        }

        public static void Put(string alias, string kind, byte[] key)
        {
            lock (_lock)
            {
                Entries()[alias] = Tuple.Create(kind, key);
                if (FilePath != null)
                {
                    var lines = new List<string>();
                    foreach (var entry in _entries)
                    {
                        lines.Add(entry.Key + "\t" + entry.Value.Item1 + "\t" + Convert.ToBase64String(entry.Value.Item2));
                    }
                    File.WriteAllLines(FilePath, lines);
                }
            }
        }

        static Dictionary<string, Tuple<string, byte[]>> Entries()
        {
            if (_entries == null)
            {
                _entries = new Dictionary<string, Tuple<string, byte[]>>();
                if (FilePath != null && File.Exists(FilePath))
                {
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var parts = line.Split('\t');
                        _entries[parts[0]] = Tuple.Create(parts[1], Convert.FromBase64String(parts[2]));
                    }
                }
            }
            return _entries;
        }
    }
}

namespace Java.Security.Cert
{
    public abstract class Certificate : Java.Lang.Object
    {
        public abstract Java.Security.IPublicKey PublicKey { get; }
    }
}

namespace Java.Security.Spec
{
    public interface IAlgorithmParameterSpec : IJavaObject
    {
    }

    public interface IKeySpec : IJavaObject
    {
    }
}
