/*
 * Maps a HashType to a new generator instance on every call. A value outside the two cases, such
 * as an integer cast to HashType, throws InvalidOperationException naming that value.
 */
using System;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public class HashGeneratorFactory : IHashGeneratorFactory
    {
        public IHashGenerator CreateHashGenerator(HashType hashType)
        {
            switch (hashType)
            {
                case HashType.Legacy:
                    return new LegacyHashGenerator();
                case HashType.Sha512:
                    return new Sha512HashGenerator();
                default:
                    throw new InvalidOperationException(string.Format("{0} is not supported", hashType));
            }
        }
    }
}
