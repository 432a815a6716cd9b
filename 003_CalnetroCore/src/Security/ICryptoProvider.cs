/*
 * Hashes text to text; Sha256CryptoProvider gives lowercase SHA-256 hex.
 */
namespace Calnetro.Core.Security
{
    public interface ICryptoProvider
    {
        string ComputeHash(string value);
    }
}
