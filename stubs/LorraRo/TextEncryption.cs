// Stand-in for the maker's LorraRo framework: the app/news-server encoding, AES (key SHA-256 of the password,
// random IV before the cipher text) as base64.
using System.Security.Cryptography;
using System.Text;

namespace LorraRo
{
    public static class TextEncryption
    {
        static Aes Create(string password)
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(password ?? ""));
            return aes;
        }

        public static string Encrypt(string text, string password)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            using Aes aes = Create(password);
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            byte[] body = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
            return Convert.ToBase64String(iv.Concat(body).ToArray());
        }

        // "" for text that is not this encoding under this password.
        public static string Decrypt(string text, string password)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            try
            {
                byte[] all = Convert.FromBase64String(text);
                using Aes aes = Create(password);
                return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
            }
            catch { return ""; }
        }
    }
}
