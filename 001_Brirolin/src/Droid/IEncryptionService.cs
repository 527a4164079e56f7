/*
 * Internal contract that pairs string encryption and decryption with a data store path.
 */
namespace Brirolin.Droid
{
    interface IEncryptionService
    {
        string DataStorePath { get; }
        string Encrypt(string plainText);
        string Decrypt(string encryptedText);
    }
}
