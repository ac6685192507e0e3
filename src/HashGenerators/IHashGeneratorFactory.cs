/*
 * Creates the IHashGenerator that matches a given HashType value.
 */
namespace ValteMex.Sftp.Shared.HashGenerators
{
    public interface IHashGeneratorFactory
    {
        IHashGenerator CreateHashGenerator(HashType hashType);
    }
}
