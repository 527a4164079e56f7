/*
 * Encrypts and decrypts strings with keys held in AndroidKeyStore, choosing at construction an
 * implementation for API 23 and later or one for API 18 to 22, and throwing
 * PlatformNotSupportedException below 18. The outer class forwards every call and rejects null or
 * empty plaintext. On API 23 and later an AES-GCM key lives in the keystore, and each encryption
 * prefixes a random 12-byte IV to the ciphertext and tag before the bytes go out as Base64. On API
 * 18 to 22 a keystore RSA key pair wraps a random 32-byte AES key that is kept in shared
 * preferences, and strings are AES-encrypted with it. DataStorePath exposes the active alias.
 */
using Android.Annotation;
using Android.App;
using Android.OS;
using Android.Security;
using Android.Security.Keystore;
using Android.Support.Annotation;
using Android.Util;

using Java.Math;
using Java.Security;
using Java.Security.Spec;
using Java.Util;

using Javax.Crypto;
using Javax.Crypto.Spec;
using Javax.Security.Auth.X500;

using System;

using Base64 = Android.Util.Base64;
using Encoding = System.Text.Encoding;

namespace Brirolin.Droid.Services
{
    [RequiresApi(Api = 18)]
    public class EncryptionService : IEncryptionService
    {
        /// <summary>
        /// Provider name used to open the keystore and to generate keys in both implementations.
        /// </summary>
        private const string AndroidKeystore = "AndroidKeyStore";

        /// <summary>Implementations provided depending on if version of android we are using.</summary>
        private readonly IEncryptionService _implementation;

        public EncryptionService()
        {
            // Building the implementation may create its key, so the first construction on a
            // device can generate keys.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                _implementation = new EncryptionService23();
            else if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr2)
                _implementation = new EncryptionService18();
            else
                throw new PlatformNotSupportedException("This OS is not supported");
        }

        /// <summary>
        /// Each implementation returns its own alias, so a device updated from API 22 to 23 gets a
        /// different path and no longer sees data stored under the old one.
        /// </summary>
        public string DataStorePath => _implementation.DataStorePath;

        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
                throw new ArgumentException("Input text not valid");
            return _implementation.Encrypt(plainText);
        }

        public string Decrypt(string encryptedText)
        {
            // No input check here; null or malformed text fails inside Base64 decoding or the
            // cipher.
            return _implementation.Decrypt(encryptedText);
        }

        
        [TargetApi(Value = (int)BuildVersionCodes.JellyBeanMr2)]
        private class EncryptionService18 : IEncryptionService
        {
            /// <summary>
            /// Names both the RSA key pair in the keystore and the preferences file holding the
            /// wrapped AES key.
            /// </summary>
            private const string Alias = "SecureDataStore18";
            private const string RsaMode = "RSA/ECB/PKCS1Padding";
            private const string AesMode = "AES/ECB/PKCS5Padding";
            private const string Provider18 = "AndroidOpenSSL";
            private const string EncryptedAesKey = "EncryptedAesKey";

            private readonly Android.Content.ISharedPreferences _prefs;
            private readonly KeyStore _keystore;
            private readonly string _organisation;

            public string DataStorePath => Alias;

            public EncryptionService18()
            {
                _prefs = Application.Context.GetSharedPreferences(DataStorePath, Android.Content.FileCreationMode.Private);
                _keystore = KeyStore.GetInstance(AndroidKeystore);
                // AndroidKeyStore is loaded with a null parameter, as that provider takes no
                // stream or password.
                _keystore.Load(null);
                // The organisation string only appears in the RSA certificate subject.
                _organisation = Application.Context.GetString(Resource.String.custom_name);

                if (!HasKey())
                {
                    Log.Debug("EncryptionService", "Key not found, creating...");
                    CreateRsaKey();
                }
            }

            public string Encrypt(string plainText)
            {
                byte[] input = Encoding.UTF8.GetBytes(plainText);

                Log.Debug("EncryptionService", $"Text converted to {input.Length} bytes");

                byte[] encryptedText = AesEncrypt(input);

                // convert the output to base 64 for passing around as a string
                return Base64.EncodeToString(encryptedText, Base64Flags.Default);
            }

            public string Decrypt(string encryptedText)
            {
                byte[] decode = Base64.Decode(encryptedText, Base64Flags.Default);
                byte[] decrypted = AesDecrypt(decode);
                return Encoding.UTF8.GetString(decrypted);
            }

            private byte[] RsaEncrypt(byte[] bytesIn)
            {
                // GetEntry returns null when the alias is missing, so a failed key creation
                // surfaces here as a NullReferenceException.
                var privateKeyEntry = (KeyStore.PrivateKeyEntry)_keystore.GetEntry(Alias, null);
                IPublicKey publicKey = privateKeyEntry.Certificate.PublicKey;

                Cipher cipher = GetRsaCipher();
                cipher.Init(CipherMode.EncryptMode, publicKey);
                return cipher.DoFinal(bytesIn);
            }

            private byte[] RsaDecrypt(byte[] encryptedBytes)
            {
                var privateKeyEntry = (KeyStore.PrivateKeyEntry)_keystore.GetEntry(Alias, null);
                IPrivateKey privateKey = privateKeyEntry.PrivateKey;

                Cipher cipher = GetRsaCipher();
                cipher.Init(CipherMode.DecryptMode, privateKey);
                return cipher.DoFinal(encryptedBytes);
            }

            private byte[] AesEncrypt(byte[] bytesIn)
            {
                Cipher cipher = GetAesCipher();
                // GetAesKey unwraps the stored key with one RSA decryption on every AES call.
                cipher.Init(CipherMode.EncryptMode, GetAesKey());
                return cipher.DoFinal(bytesIn);
            }

            private byte[] AesDecrypt(byte[] bytesIn)
            {
                Cipher cipher = GetAesCipher();
                cipher.Init(CipherMode.DecryptMode, GetAesKey());
                return cipher.DoFinal(bytesIn);
            }

            private bool HasKey()
            {
                return _keystore.ContainsAlias(Alias);
            }

            [TargetApi(Value = (int)BuildVersionCodes.JellyBeanMr2)]
            private void CreateRsaKey()
            {
                // Makes a self-signed RSA certificate with serial 1, CN set to the alias and O to
                // the organisation, valid for 30 years from now, and the generator stores the pair
                // in AndroidKeyStore under the alias. Failures are only logged, leaving no key for
                // later calls.
                try
                {
                    Calendar start = Calendar.Instance;
                    Calendar end = Calendar.Instance;
                    end.Add(CalendarField.Year, 30);
                    
                    KeyPairGeneratorSpec spec = new KeyPairGeneratorSpec.Builder(Application.Context)
                        .SetAlias(Alias)
                        .SetSubject(new X500Principal("CN=" + Alias + ", O=" + _organisation))
                        .SetSerialNumber(BigInteger.One)
                        .SetStartDate(start.Time)
                        .SetEndDate(end.Time)
                        .Build();

                    KeyPairGenerator generator = KeyPairGenerator.GetInstance("RSA", AndroidKeystore);
                    generator.Initialize(spec);

                    KeyPair keyPair = generator.GenerateKeyPair();
                }
                catch (Exception e)
                {
                    Log.Warn("EncryptionService", $"Failed to create key: {e}");
                }
            }

            /// <summary>
            /// Reads or creates the wrapped key, Base64-decodes it and RSA-decrypts it back to 32
            /// raw bytes, giving an AES-256 key.
            /// </summary>
            private IKey GetAesKey()
            {
                string storedAesKey = GetEncryptedAesKey();
                byte[] decodedStoredKey = Base64.Decode(storedAesKey, Base64Flags.Default);
                byte[] decrypted = RsaDecrypt(decodedStoredKey);
                return new SecretKeySpec(decrypted, "AES");
            }

            private string GetEncryptedAesKey()
            {
                string encryptedKeyB64 = _prefs.GetString(EncryptedAesKey, null);
                // On first use, 32 random bytes are wrapped with the RSA public key and committed
                // as Base64. If the preferences are cleared, a new key is made and earlier
                // ciphertext no longer decrypts.
                if (encryptedKeyB64 == null)
                {
                    byte[] key = new byte[32];
                    SecureRandom secureRandom = new SecureRandom();
                    secureRandom.NextBytes(key);
                    byte[] encryptedKey = RsaEncrypt(key);
                    encryptedKeyB64 = Base64.EncodeToString(encryptedKey, Base64Flags.Default);

                    _prefs.Edit().PutString(EncryptedAesKey, encryptedKeyB64).Commit();
                }

                return encryptedKeyB64;
            }

            private Cipher GetRsaCipher()
            {
                // Both ciphers are requested from the AndroidOpenSSL provider.
                return Cipher.GetInstance(RsaMode, Provider18);
            }

            private Cipher GetAesCipher()
            {
                return Cipher.GetInstance(AesMode, Provider18);
            }
        }

        [TargetApi(Value = (int)BuildVersionCodes.M)]
        private class EncryptionService23 : IEncryptionService
        {
            /// <summary>
            /// Names the AES key in the keystore and serves as DataStorePath.
            /// </summary>
            private const string Alias = "SecureDataStore23";
            private const string AesMode = "AES/GCM/NoPadding";
            /// <summary>
            /// A 12-byte IV; the 128 passed to GCMParameterSpec sets a 16-byte tag that DoFinal
            /// appends.
            /// </summary>
            private const int IvLength = 12;

            private readonly byte[] _fixedIv;

            private readonly KeyStore _keystore;

            public string DataStorePath => Alias;

            public EncryptionService23()
            {
                _keystore = KeyStore.GetInstance(AndroidKeystore);
                _keystore.Load(null);
                _fixedIv = new byte[IvLength];
                // Fills _fixedIv with the first 12 UTF-8 bytes of AesMode; it is used only by the
                // second decryption path of AesDecrypt.
                Encoding.UTF8.GetBytes(AesMode, 0, IvLength, _fixedIv, 0);

                if (!HasKey())
                {
                    Log.Debug("EncryptionService", "Key not found, creating...");
                    CreateKey();
                }
            }

            public string Encrypt(string plainText)
            {
                byte[] input = Encoding.UTF8.GetBytes(plainText);

                Log.Debug("EncryptionService", $"Text converted to {input.Length} bytes");

                // Same steps as the API 18 path, but the bytes encoded are IV, ciphertext and tag.
                byte[] encryptedText = AesEncrypt(input);

                // convert the output to base 64 for passing around as a string
                return Base64.EncodeToString(encryptedText, Base64Flags.Default);
            }

            public string Decrypt(string encryptedText)
            {
                byte[] decode = Base64.Decode(encryptedText, Base64Flags.Default);
                byte[] decrypted = AesDecrypt(decode);
                return Encoding.UTF8.GetString(decrypted);
            }

            private byte[] AesEncrypt(byte[] bytesIn)
            {
                // Example: 5 bytes of text give 21 bytes from DoFinal (5 plus a 16-byte tag), 33
                // bytes after the IV prefix, and 44 Base64 characters.
                byte[] iv = new byte[IvLength];
                new SecureRandom().NextBytes(iv);

                Cipher cipher = GetAesCipher();
                cipher.Init(CipherMode.EncryptMode, GetAesKey(), new GCMParameterSpec(128, iv));
                byte[] encrypted = cipher.DoFinal(bytesIn);

                // the IV is stored in front of the cipher text
                byte[] output = new byte[IvLength + encrypted.Length];
                Array.Copy(iv, 0, output, 0, IvLength);
                Array.Copy(encrypted, 0, output, IvLength, encrypted.Length);
                return output;
            }

            private byte[] AesDecrypt(byte[] bytesIn)
            {
                // Only input longer than 28 bytes (IV plus tag) is tried as IV-prefixed; shorter
                // input goes straight to the constant-IV path.
                if (bytesIn.Length > IvLength + 16)
                {
                    try
                    {
                        Cipher ivCipher = GetAesCipher();
                        // The IV is read from the first 12 bytes, and the remaining bytes are
                        // decrypted and checked against their tag.
                        ivCipher.Init(CipherMode.DecryptMode, GetAesKey(), new GCMParameterSpec(128, bytesIn, 0, IvLength));
                        return ivCipher.DoFinal(bytesIn, IvLength, bytesIn.Length - IvLength);
                    }
                    catch (AEADBadTagException)
                    {
                        // value was written without a stored IV
                    }
                }

                // Decrypts the whole input with the constant IV in _fixedIv, and a failure here is
                // thrown to the caller.
                Cipher cipher = GetAesCipher();
                cipher.Init(CipherMode.DecryptMode, GetAesKey(), GCMParameterSpec());
                return cipher.DoFinal(bytesIn);
            }

            private bool HasKey()
            {
                return _keystore.ContainsAlias(Alias);
            }

            private GCMParameterSpec GCMParameterSpec()
            {
                return new GCMParameterSpec(128, _fixedIv);
            }

            [TargetApi(Value = (int)BuildVersionCodes.M)]
            private void CreateKey()
            {
                try
                {
                    // The key is limited to GCM without padding, and turning off randomized
                    // encryption lets Init accept the IV passed in by AesEncrypt as well as the
                    // constant one. Failures are only logged, so GetAesKey later finds no entry.
                    KeyGenParameterSpec gcmSpec = new KeyGenParameterSpec.Builder(Alias, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                        .SetBlockModes(KeyProperties.BlockModeGcm)
                        .SetEncryptionPaddings(KeyProperties.EncryptionPaddingNone)
                        .SetRandomizedEncryptionRequired(false)
                        .Build();

                    KeyGenerator keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, AndroidKeystore);
                    keyGenerator.Init(gcmSpec);
                    keyGenerator.GenerateKey();
                }
                catch (Exception e)
                {
                    Log.Warn("EncryptionService", $"Failed to create key: {e}");
                }
            }

            private IKey GetAesKey()
            {
                // A missing alias makes GetEntry return null, and reading SecretKey then throws.
                var secretKeyEntry = (KeyStore.SecretKeyEntry)_keystore.GetEntry(Alias, null);
                return secretKeyEntry.SecretKey;
            }

            private Cipher GetAesCipher()
            {
                // Unlike the API 18 path, no provider is named, so the platform default is used.
                return Cipher.GetInstance(AesMode);
            }
        }
    }
}
