// Stand-in for Java.Math.BigInteger (Mono.Android).
namespace Java.Math
{
    public sealed class BigInteger : Java.Lang.Number
    {
        BigInteger(System.Numerics.BigInteger value)
        {
            Value = value;
        }

        public static BigInteger One { get; } = new BigInteger(System.Numerics.BigInteger.One);

        internal byte[] ToByteArray()
        {
            return ((System.Numerics.BigInteger)Value).ToByteArray(false, true);
        }
    }
}
