/*
 * Creates and checks password hashes through the factory. New hashes always use SHA-512 with a
 * fresh salt. Checking picks the scheme from the stored record, so a record without a salt goes to
 * LegacyHashGenerator.
 */
namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class HashValidator : IHashValidator
    {
        private readonly IHashGeneratorFactory hashGeneratorFactory;

        public HashValidator(IHashGeneratorFactory hashGeneratorFactory)
        {
            this.hashGeneratorFactory = hashGeneratorFactory;
        }

        public PasswordHash GenerateHash(string password)
        {
            var hashGenerator = hashGeneratorFactory.CreateHashGenerator(HashType.Sha512);
            var salt = hashGenerator.CreateSalt();

            return new PasswordHash()
            {
                Hash = hashGenerator.ComputeHash(password, salt),
                Salt = salt
            };
        }

        public bool ValidatePassword(string password, PasswordHash passwordHash)
        {
            // An empty or null salt selects the legacy generator, which is passed null as the
            // salt. SftpUsers writes no salt attribute for such records, and a missing attribute
            // reads back as an empty string, so these records stay on the legacy scheme.
            if (string.IsNullOrEmpty(passwordHash.Salt))
            {
                return hashGeneratorFactory.CreateHashGenerator(HashType.Legacy).Validate(password, passwordHash.Hash, null);
            }
            else
            {
                return hashGeneratorFactory.CreateHashGenerator(HashType.Sha512).Validate(password, passwordHash.Hash, passwordHash.Salt);
            }
        }
    }
}
