/*
 * Restricts the settings file one time. Unless the registry flag says this was already done, it
 * gives full control of the file to Network Service, Local System and the Administrators group
 * only, then sets the flag. Any failure is passed to the optional logger and not rethrown.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ValteMex.Sftp.Shared
{
    public class SettingsPermissionApplier : ISettingsPermissionApplier
    {
        private readonly IRegistryHelper registryHelper;
        private readonly IFileAccessControl fileAccessControl;

        public SettingsPermissionApplier(IRegistryHelper registryHelper, IFileAccessControl fileAccessControl)
        {
            this.registryHelper = registryHelper;
            this.fileAccessControl = fileAccessControl;
        }

        public void Apply(string filePath, ErrorLogger errorLogger)
        {
            try
            {
                if (registryHelper.IsSecurityPolicyApplied())
                {
                    return;
                }

                fileAccessControl.Apply(filePath, new WellKnownSidType[] { WellKnownSidType.NetworkServiceSid, WellKnownSidType.LocalSystemSid, WellKnownSidType.BuiltinAdministratorsSid }, FileSystemRights.FullControl, AccessControlType.Allow);
                // The flag is set only after the permissions succeed, so a failed attempt is tried
                // again on the next call.
                registryHelper.SetSecurityPolicyAppliedFlag();
            }
            catch (Exception ex)
            {
                if (errorLogger != null)
                {
                    errorLogger("Error applying access restrictions on settings file", ex);
                }
            }
        }
    }
}
