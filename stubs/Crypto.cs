// Stand-in for the maker's Exponential.Shared.Utility library: a small working replacement for its
// string encryption. Real, reversible AES encryption whose output is ASCII (Base64) text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Exponential.Shared.Utility
{
    public static class Crypto
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("CMConfigure.Settings");

        private static SymmetricAlgorithm CreateCipher()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes("Exponential.Shared.Utility", Salt, 1000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }
            return aes;
        }

        /// <summary>"" stays "".</summary>
        public static string StringEncrypt(string plain)
        {
            if (string.IsNullOrEmpty(plain))
                return "";
            using (SymmetricAlgorithm aes = CreateCipher())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(plain);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>A trailing '\0', as registry values keep it, is ignored.</summary>
        public static string StringDecrypt(string cipher)
        {
            cipher = cipher?.TrimEnd('\0');
            if (string.IsNullOrEmpty(cipher))
                return "";
            using (SymmetricAlgorithm aes = CreateCipher())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipher);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
