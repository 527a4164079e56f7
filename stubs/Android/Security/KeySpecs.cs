// Stand-in for Android.Security (KeyPairGeneratorSpec) and Android.Security.Keystore
// (KeyGenParameterSpec, KeyProperties) of Mono.Android: they name the AndroidKeyStore alias.
using System;
using Android.Content;
using Java.Math;
using Java.Security.Spec;
using Java.Util;
using Javax.Security.Auth.X500;

namespace Android.Security
{
    public sealed class KeyPairGeneratorSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        internal string Alias { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly KeyPairGeneratorSpec _spec = new KeyPairGeneratorSpec();

            public Builder(Context context)
            {
            }

            public Builder SetAlias(string alias)
            {
                _spec.Alias = alias;
                return this;
            }

            /// <summary>
            /// Subject, serial number and dates are dropped; the real spec puts them into the key
            /// pair's self-signed certificate.
            /// </summary>
            public Builder SetSubject(X500Principal subject)
            {
                return this;
            }

            public Builder SetSerialNumber(BigInteger serialNumber)
            {
                return this;
            }

            public Builder SetStartDate(Date start)
            {
                return this;
            }

            public Builder SetEndDate(Date end)
            {
                return this;
            }

            public KeyPairGeneratorSpec Build()
            {
                return _spec;
            }
        }
    }
}

namespace Android.Security.Keystore
{
    [Flags]
    public enum KeyStorePurpose
    {
        Encrypt = 1,
        Decrypt = 2
    }

    public abstract class KeyProperties : Java.Lang.Object
    {
        public const string BlockModeGcm = "GCM";
        public const string EncryptionPaddingNone = "NoPadding";
        public const string KeyAlgorithmAes = "AES";
    }

    public sealed class KeyGenParameterSpec : Java.Lang.Object, IAlgorithmParameterSpec
    {
        KeyGenParameterSpec(string alias)
        {
            KeystoreAlias = alias;
        }

        public string KeystoreAlias { get; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly string _alias;

            public Builder(string keystoreAlias, KeyStorePurpose purposes)
            {
                _alias = keystoreAlias;
            }

            /// <summary>
            /// Block modes, paddings, purposes and the randomized-encryption flag are dropped;
            /// Android Keystore enforces them as restrictions on the key.
            /// </summary>
            public Builder SetBlockModes(params string[] blockModes)
            {
                return this;
            }

            public Builder SetEncryptionPaddings(params string[] paddings)
            {
                return this;
            }

            public Builder SetRandomizedEncryptionRequired(bool required)
            {
                return this;
            }

            public KeyGenParameterSpec Build()
            {
                return new KeyGenParameterSpec(_alias);
            }
        }
    }
}
