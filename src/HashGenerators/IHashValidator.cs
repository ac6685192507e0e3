/*
 * Builds a PasswordHash from a plain password and checks passwords against one.
 */
using System;

namespace ValteMex.Sftp.Shared.HashGenerators
{
    public interface IHashValidator
    {
        PasswordHash GenerateHash(string password);

        Boolean ValidatePassword(string password, PasswordHash passwordHash);
    }
}
