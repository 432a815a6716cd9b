using System;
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
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(value))).ToLowerInvariant();
        }
    }
}
