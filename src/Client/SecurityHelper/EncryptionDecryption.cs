using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Torritix.SupportAssist.Client.SecurityHelper
{
    /// <summary>
    /// Decrypts protected settings.
    /// </summary>
    public interface IEncryptionDecryption
    {
        /// <summary>
        /// Plain text of the cipher text, decrypted with the key.
        /// </summary>
        string DecryptString(string cipherText, string key);
    }

    /// <summary>
    /// AES-256-CBC in the format of <c>openssl enc -aes-256-cbc -pbkdf2 -iter 10000 -salt -base64 -A</c>:
    /// base64 of "Salted__", an 8-byte salt and the cipher text, with key and IV derived from the
    /// key text by PBKDF2-HMAC-SHA256.
    /// </summary>
    public class EncryptionDecryption : IEncryptionDecryption
    {
        private const int Iterations = 10000;
        private static readonly byte[] _saltedPrefix = Encoding.ASCII.GetBytes("Salted__");

        /// <inheritdoc/>
        public string DecryptString(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }
            byte[] data = Convert.FromBase64String(cipherText);
            if (data.Length < 32 || !data.Take(8).SequenceEqual(_saltedPrefix))
            {
                throw new CryptographicException("Cipher text is not in the salted format");
            }
            byte[] keyAndIv = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key), data.AsSpan(8, 8), Iterations, HashAlgorithmName.SHA256, 48);
            using (Aes aes = Aes.Create())
            {
                aes.Key = keyAndIv.AsSpan(0, 32).ToArray();
                byte[] plain = aes.DecryptCbc(data.AsSpan(16), keyAndIv.AsSpan(32, 16), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
