namespace ValteMex.Sftp.Shared.HashGenerators
{
    public interface IHashGenerator
    {
        string CreateSalt();

        string ComputeHash(string password, string salt);

        bool Validate(string enteredData, string storedHash, string salt);
    }
}
