/*
 * Checks that SftpServerSettings round-trips through the settings file via SetSettings and
 * GetSettings, and how its address properties validate input. A missing or malformed file reads
 * back as defaults with no users. A non-numeric port or a relative root directory throws
 * FormatException, and an empty Ops element becomes download-and-list. BindingAddresses and
 * BlockedAddresses accept IPv4, IPv6, CIDR subnets and blank entries, and throw
 * ArgumentOutOfRangeException for any bad address or prefix.
 */
using System;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class SettingsTests : SettingsFileCleanup
    {
        private readonly SftpServerController controller = new SftpServerController();

        [Fact]
        public void SetSettingsThenGetSettingsKeepsEveryField()
        {
            var settings = new SftpServerSettings();
            // Mixed IPv4, IPv6 and CIDR entries must come back in the same order and the same
            // text, since arrays are compared element by element.
            settings.BindingAddresses = new[] { "127.0.0.1", "::1", "10.0.0.0/8" };
            settings.BlockedAddresses = new[] { "192.168.1.0/24", "fe80::/64" };
            settings.PortNumber = 2222;
            settings.RootDirectory = "/srv/sftp";
            settings.AllowScp = false;
            settings.AllowSftp = true;
            settings.AllowFileOverwrite = false;
            settings.AllowAnonymousLogin = true;
            settings.AutoRenameOnOverwrite = false;
            settings.ClientAliveInterval = 30;
            settings.AllowedOps = AllowedOperationFlags.UploadFile | AllowedOperationFlags.RemoveDir;
            settings.Users = new SftpUsers();
            // The password is never read back; only the username list and a successful Validate
            // show that the user survived the round trip.
            settings.Users.Add("alice", "secret");

            controller.SetSettings(settings);
            SftpServerSettings read = controller.GetSettings();

            Assert.Equal(settings.BindingAddresses, read.BindingAddresses);
            Assert.Equal(settings.BlockedAddresses, read.BlockedAddresses);
            Assert.Equal(2222, read.PortNumber);
            Assert.Equal("/srv/sftp", read.RootDirectory);
            Assert.False(read.AllowScp);
            Assert.True(read.AllowSftp);
            Assert.False(read.AllowFileOverwrite);
            Assert.True(read.AllowAnonymousLogin);
            Assert.False(read.AutoRenameOnOverwrite);
            Assert.Equal(30, read.ClientAliveInterval);
            Assert.Equal(AllowedOperationFlags.UploadFile | AllowedOperationFlags.RemoveDir, read.AllowedOps);
            Assert.Equal(new[] { "alice" }, read.Users.GetUsernames());
            Assert.True(read.Users.Validate("alice", "secret"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<Settings><PortNumber>")]
        public void MissingOrUnreadableFileGivesDefaults(string xml)
        {
            if (xml != null)
            {
                WriteSettingsFile(xml);
            }

            SftpServerSettings read = controller.GetSettings();
            var defaults = new SftpServerSettings();

            Assert.Equal(defaults.BindingAddresses, read.BindingAddresses);
            Assert.Equal(defaults.PortNumber, read.PortNumber);
            Assert.Equal(defaults.RootDirectory, read.RootDirectory);
            Assert.Equal(defaults.AllowedOps, read.AllowedOps);
            // With no readable file, Users is null rather than an empty collection, so code
            // reading it must check for null first.
            Assert.Null(read.Users);
        }

        [Theory]
        [InlineData("<Settings><PortNumber>twenty-two</PortNumber></Settings>")]
        [InlineData("<Settings><RootDirectory>sftp/root</RootDirectory></Settings>")]
        public void BadPortOrRelativeRootDirectoryThrows(string xml)
        {
            WriteSettingsFile(xml);

            // Here the XML parses, so the bad value surfaces as FormatException instead of falling
            // back to defaults.
            Assert.Throws<FormatException>(() => controller.GetSettings());
        }

        [Fact]
        public void NoOperationsReadBackAsDownloadAndList()
        {
            WriteSettingsFile("<Settings><Ops /></Settings>");

            // An Ops element listing no operations does not mean nothing is allowed; it reads back
            // as DownloadFile plus ListDir.
            Assert.Equal(AllowedOperationFlags.DownloadFile | AllowedOperationFlags.ListDir, controller.GetSettings().AllowedOps);
        }

        [Fact]
        public void AddressesSubnetsAndBlankEntriesPass()
        {
            // Entries with a leading space, and entries that are empty or only whitespace, are
            // accepted, and the property returns the array unchanged, blanks included.
            var addresses = new[] { "192.168.0.1", " fe80::1", "10.0.0.0/8", "2001:db8::/32", "", " " };
            var settings = new SftpServerSettings();
            settings.BindingAddresses = addresses;
            settings.BlockedAddresses = addresses;

            Assert.Equal(addresses, settings.BlockedAddresses);
        }

        /// <summary>
        /// Each case breaks one rule: an octet above 255, a non-numeric prefix, two slashes, a
        /// negative prefix, or a prefix longer than the family allows, 32 bits for IPv4 and 128 for
        /// IPv6.
        /// </summary>
        [Theory]
        [InlineData("300.1.2.3")]
        [InlineData("10.0.0.0/x")]
        [InlineData("10.0.0.0/8/8")]
        [InlineData("10.0.0.0/-1")]
        [InlineData("10.0.0.0/33")]
        [InlineData("2001:db8::/129")]
        public void BadAddressOrPrefixThrows(string address)
        {
            var settings = new SftpServerSettings();

            // One bad entry rejects the whole array, even when it follows a valid address.
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.BindingAddresses = new[] { "127.0.0.1", address });
            Assert.Throws<ArgumentOutOfRangeException>(() => settings.BlockedAddresses = new[] { address });
        }
    }
}
