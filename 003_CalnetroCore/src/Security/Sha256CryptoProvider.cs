using System.Security.Cryptography;
using System.Text;

namespace Calnetro.Core.Security
{
    /// <summary>
    /// SHA-256 of the UTF-8 text, as lowercase hex.
    /// </summary>
    public class Sha256CryptoProvider : ICryptoProvider
    {
        public string ComputeHash(string value)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
