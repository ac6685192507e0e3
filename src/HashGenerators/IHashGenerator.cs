/*
 * Names the two hash schemes and the salt, hash and compare contract that each generator
 * implements.
 */
namespace ValteMex.Sftp.Shared.HashGenerators
{
    public enum HashType
    {
        Legacy,
        Sha512
    }

    public interface IHashGenerator
    {
        string CreateSalt();

        string ComputeHash(string password, string salt);

        bool Validate(string enteredData, string storedHash, string salt);
    }
}
