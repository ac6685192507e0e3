/*
 * Salts a password by putting a random Base64 salt in front of it and hashes the UTF-8 bytes with
 * SHA-512. Validation recomputes the hash and compares the two Base64 strings exactly.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class Sha512HashGenerator : IHashGenerator
    {
        public string CreateSalt()
        {
            using (var rngCryptoServiceProvider = new RNGCryptoServiceProvider())
            {
                // 16 random bytes encode to a 24-character Base64 string that ends in two '='
                // padding characters.
                var data = new byte[16]; // 16 bytes
                rngCryptoServiceProvider.GetBytes(data);
                return Convert.ToBase64String(data);
            }
        }

        public string ComputeHash(string password, string salt)
        {
            using (var sha512 = new SHA512Cng())
            {
                // The salt comes first; swapping the order would change every hash, and stored
                // hashes would no longer match.
                var saltedPassword = Encoding.UTF8.GetBytes(salt + password);
                return Convert.ToBase64String(sha512.ComputeHash(saltedPassword));
            }
        }

        public bool Validate(string enteredData, string storedHash, string salt)
        {
            return this.ComputeHash(enteredData, salt).Equals(storedHash);
        }
    }
}
