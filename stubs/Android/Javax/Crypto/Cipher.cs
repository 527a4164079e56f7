// Stand-in for Javax.Crypto and Javax.Crypto.Spec of Mono.Android: Cipher (AES/GCM, AES/ECB,
// RSA/ECB/PKCS1) and KeyGenerator hand on to System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using Java.Security;
using Java.Security.Spec;
using Javax.Crypto.Spec;

namespace Javax.Crypto
{
    public interface ISecretKey : IKey
    {
    }

    public enum CipherMode
    {
        EncryptMode = 1,
        DecryptMode = 2
    }

    public class BadPaddingException : GeneralSecurityException
    {
        public BadPaddingException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public class AEADBadTagException : BadPaddingException
    {
        public AEADBadTagException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public sealed class Cipher : Java.Lang.Object
    {
        readonly string _transformation;
        CipherMode _mode;
        IKey _key;
        GCMParameterSpec _gcm;

        Cipher(string transformation)
        {
            _transformation = transformation.ToUpperInvariant();
        }

        public static Cipher GetInstance(string transformation)
        {
            switch (transformation.ToUpperInvariant())
            {
                case "AES/GCM/NOPADDING":
                case "AES/ECB/PKCS5PADDING":
                case "RSA/ECB/PKCS1PADDING":
                    return new Cipher(transformation);
                default:
                    throw new GeneralSecurityException("Cannot find any provider supporting " + transformation);
            }
        }

        /// <summary>
        /// The provider is ignored; Java's Cipher.getInstance throws NoSuchProviderException when
        /// no provider of that name is installed.
        /// </summary>
        public static Cipher GetInstance(string transformation, string provider)
        {
            return GetInstance(transformation);
        }

        public void Init(CipherMode mode, IKey key)
        {
            Init(mode, key, null);
        }

        public void Init(CipherMode mode, IKey key, IAlgorithmParameterSpec spec)
        {
            _mode = mode;
            _key = key ?? throw new GeneralSecurityException("Key is null");
            _gcm = spec as GCMParameterSpec;
            // AES/GCM without a GCMParameterSpec always throws here, while Java's providers
            // generate a random IV in encrypt mode.
            if (_transformation.StartsWith("AES/GCM") && _gcm == null)
            {
                throw new GeneralSecurityException("GCMParameterSpec required");
            }
        }

        public byte[] DoFinal(byte[] input)
        {
            return DoFinal(input, 0, input.Length);
        }

        public byte[] DoFinal(byte[] input, int offset, int length)
        {
            var data = new ReadOnlySpan<byte>(input, offset, length);
            try
            {
                if (_transformation.StartsWith("RSA"))
                {
                    var rsa = (_key as RsaPublicKey)?.Rsa ?? ((RsaPrivateKey)_key).Rsa;
                    return _mode == CipherMode.EncryptMode ? rsa.Encrypt(data.ToArray(), RSAEncryptionPadding.Pkcs1) : rsa.Decrypt(data.ToArray(), RSAEncryptionPadding.Pkcs1);
                }
                var keyBytes = ((SecretKeySpec)_key).Encoded;
                if (_transformation.StartsWith("AES/ECB"))
                {
                    using (var aes = Aes.Create())
                    {
                        aes.Key = keyBytes;
                        return _mode == CipherMode.EncryptMode ? aes.EncryptEcb(data, PaddingMode.PKCS7) : aes.DecryptEcb(data, PaddingMode.PKCS7);
                    }
                }
                var tagSize = _gcm.TLen / 8;
                using (var gcm = new AesGcm(keyBytes, tagSize))
                {
                    if (_mode == CipherMode.EncryptMode)
                    {
                        var output = new byte[data.Length + tagSize];
                        // Nothing stops a second encryption with the same key and IV; Java's
                        // AES/GCM Cipher refuses such reuse.
                        gcm.Encrypt(_gcm.Iv, data, output.AsSpan(0, data.Length), output.AsSpan(data.Length));
                        return output;
                    }
                    if (data.Length < tagSize)
                    {
                        throw new AEADBadTagException("Input too short - need tag");
                    }
                    var plain = new byte[data.Length - tagSize];
                    gcm.Decrypt(_gcm.Iv, data.Slice(0, plain.Length), data.Slice(plain.Length), plain);
                    return plain;
                }
            }
            catch (AuthenticationTagMismatchException ex)
            {
                throw new AEADBadTagException("mac check in GCM failed", ex);
            }
            catch (CryptographicException ex)
            {
                throw new BadPaddingException(ex.Message, ex);
            }
        }
    }

    public sealed class KeyGenerator : Java.Lang.Object
    {
        readonly string _provider;
        string _alias;

        KeyGenerator(string provider)
        {
            _provider = provider;
        }

        public static KeyGenerator GetInstance(string algorithm, string provider)
        {
            if (!string.Equals(algorithm, "AES", StringComparison.OrdinalIgnoreCase))
            {
                throw new GeneralSecurityException(algorithm + " KeyGenerator not available");
            }
            return new KeyGenerator(provider);
        }

        public void Init(IAlgorithmParameterSpec spec)
        {
            _alias = (spec as Android.Security.Keystore.KeyGenParameterSpec)?.KeystoreAlias;
        }

        public ISecretKey GenerateKey()
        {
            // Everything in the spec but the alias is ignored, and the key bytes stay readable; an
            // AndroidKeyStore key never exposes its material.
            var key = RandomNumberGenerator.GetBytes(32);
            if (_provider == AndroidKeyStore.Name && _alias != null)
            {
                AndroidKeyStore.Put(_alias, "S", key);
            }
            return new SecretKeySpec(key, "AES");
        }
    }
}

namespace Javax.Crypto.Spec
{
    public sealed class GCMParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        public GCMParameterSpec(int tLen, byte[] src) : this(tLen, src, 0, src.Length)
        {
        }

        public GCMParameterSpec(int tLen, byte[] src, int offset, int len)
        {
            TLen = tLen;
            Iv = new byte[len];
            Array.Copy(src, offset, Iv, 0, len);
        }

        public int TLen { get; }

        internal byte[] Iv { get; }
    }

    public sealed class SecretKeySpec : Java.Lang.Object, ISecretKey, IKeySpec
    {
        public SecretKeySpec(byte[] key, string algorithm)
        {
            // An empty key is accepted; Java's SecretKeySpec throws IllegalArgumentException for
            // it.
            Encoded = (byte[])key.Clone();
            Algorithm = algorithm;
        }

        public string Algorithm { get; }

        internal byte[] Encoded { get; }
    }
}
