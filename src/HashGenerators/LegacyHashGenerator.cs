/*
 * Hashes a password with unsalted SHA-1 over its UTF-8 bytes and returns Base64 text, and
 * validates by recomputing that hash.
 */
using System.Security.Cryptography;
using System.Text;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class LegacyHashGenerator : IHashGenerator
    {
        public string CreateSalt()
        {
            // No salt is produced, and ComputeHash ignores the salt it is given.
            return null;
        }

        public string ComputeHash(string password, string salt)
        {
            using (var provider = new SHA1CryptoServiceProvider())
            {
                // A null password hashes the same as an empty one instead of throwing.
                var pass = Encoding.UTF8.GetBytes(password ?? "");
                return System.Convert.ToBase64String(provider.ComputeHash(pass));
            }
        }

        public bool Validate(string enteredData, string storedHash, string salt)
        {
            // Ordinal comparison of the Base64 strings, so a null storedHash gives false.
            return ComputeHash(enteredData, salt).Equals(storedHash);
        }
    }
}
