/*
 * Covers SftpUsers in memory through Add, Validate, Remove, Clear and Count. It also reads from
 * the settings file a user whose stored value is an unsalted Base64 hash, and checks that
 * HashGeneratorFactory refuses an undefined HashType.
 */
using System;
using ValteMex.Sftp.Shared.HashGenerators;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class UsersTests : SettingsFileCleanup
    {
        [Fact]
        public void AddValidateRemoveAndClear()
        {
            var users = new SftpUsers();
            users.Add("alice", "secret");
            users.Add("bob", "hunter2");

            Assert.True(users.Validate("alice", "secret"));
            // A wrong password and an unknown user both just give false, not an exception.
            Assert.False(users.Validate("alice", "hunter2"));
            Assert.False(users.Validate("carol", "secret"));

            users.Remove("alice");
            Assert.False(users.ContainsUser("alice"));
            Assert.Equal(1, users.Count);

            users.Clear();
            Assert.Equal(0, users.Count);
        }

        [Fact]
        public void UnsaltedLegacyHashStillValidates()
        {
            // SHA-1 of "secret", Base64, as written before passwords were salted.
            WriteSettingsFile("<Settings><Users><user username=\"old\">5en6G6MezRroT3XKqkdPOmY/BfQ=</user></Users></Settings>");

            SftpUsers users = SftpServerSettings.ReadSettings().Users;

            Assert.True(users.Validate("old", "secret"));
            // Changing the case of one letter changes the password, so validation fails.
            Assert.False(users.Validate("old", "Secret"));
        }

        [Fact]
        public void FactoryRefusesUnknownHashType()
        {
            // 99 is cast to HashType only to get a value with no generator, and the factory throws
            // InvalidOperationException for it.
            Assert.Throws<InvalidOperationException>(() => new HashGeneratorFactory().CreateHashGenerator((HashType)99));
        }
    }
}
