/*
 * Drives SftpServerController through the service lifecycle on the registry-backed service stubs.
 * Install, Start, Stop and Uninstall return true when they change the service, and false when it
 * is already installed or no longer exists. The bound addresses follow both the settings and
 * whether the service runs. Dispose uninstalls, so no test leaves a service registered.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class ServiceTests : SettingsFileCleanup
    {
        private readonly SftpServerController controller = new SftpServerController();

        public override void Dispose()
        {
            controller.Uninstall();
            base.Dispose();
        }

        [Fact]
        public void InstallStartStopUninstall()
        {
            Assert.False(controller.IsInstalled);

            Assert.True(controller.Install());
            Assert.True(controller.IsInstalled);
            Assert.False(controller.Install());

            Assert.True(controller.Start());
            Assert.True(controller.IsRunning);

            Assert.True(controller.Stop());
            Assert.False(controller.IsRunning);

            Assert.True(controller.Uninstall());
            Assert.False(controller.IsInstalled);

            // Once uninstalled, the service is gone, so Start, Stop and Uninstall each report
            // false rather than throwing.
            Assert.False(controller.Start());
            Assert.False(controller.Stop());
            Assert.False(controller.Uninstall());
        }

        [Fact]
        public void BoundAddressesAreTheLocalAddressesTheBindingAddressesName()
        {
            var settings = new SftpServerSettings();
            settings.RootDirectory = "/srv/sftp";
            settings.BindingAddresses = new[] { "127.0.0.0/8" };
            controller.SetSettings(settings);
            controller.Install();
            controller.Start();

            Assert.Equal(new[] { "127.0.0.1" }, controller.BoundAddressStrings);

            settings.BindingAddresses = new[] { "0.0.0.0" };
            controller.SetSettings(settings);

            Assert.Contains("127.0.0.1", controller.BoundAddressStrings);
            Assert.All(controller.BoundAddresses, ip => Assert.Equal(AddressFamily.InterNetwork, ip.AddressFamily));

            controller.Stop();

            // Once stopped, nothing is bound, whatever the settings name.
            Assert.Empty(controller.BoundAddressStrings);
        }
    }
}
