/*
 * Exercises SettingsPermissionApplier on the settings file. Each test starts with the registry
 * subtree removed and a bare Settings file written. It then applies the policy through Apply and
 * inspects the registry flag and the exceptions gathered by the logging callback.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Xunit;

namespace ValteMex.Sftp.Shared.Tests
{
    public class SecurityTests : SettingsFileCleanup
    {
        private readonly RegistryHelper registryHelper = new RegistryHelper();
        private readonly List<Exception> logged = new List<Exception>();

        public SecurityTests()
        {
            // Removing the subtree before and after each test keeps registry values from one test
            // out of the next, and false makes a missing subtree no error.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ValteMex.Net", false);
            WriteSettingsFile("<Settings />");
        }

        public override void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\ValteMex.Net", false);
            base.Dispose();
        }

        [Fact]
        public void FIPSRestrictionIsOffHere()
        {
            Assert.False(FIPSHelper.FIPSRestrictionEnabled);
        }

        [Fact]
        public void AppliedFlagSkipsHardening()
        {
            registryHelper.SetSecurityPolicyAppliedFlag();

            Apply();

            Assert.True(registryHelper.IsSecurityPolicyApplied());
            Assert.Empty(logged);
        }

        [Fact]
        public void FailedHardeningIsLoggedAndLeavesFlagUnset()
        {
            // With no flag set, hardening runs, and on this platform exactly one
            // PlatformNotSupportedException must reach the log while the flag stays unset.
            Apply();

            Assert.IsType<PlatformNotSupportedException>(Assert.Single(logged));
            Assert.False(registryHelper.IsSecurityPolicyApplied());
        }

        private void Apply()
        {
            // The callback keeps only the exception and drops the message.
            new SettingsPermissionApplier(registryHelper, new FileAccessControl())
                .Apply(SftpConstants.GetFullPathToSettings(), (message, ex) => logged.Add(ex));
        }
    }
}
