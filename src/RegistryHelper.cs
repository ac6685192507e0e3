/*
 * Keeps a machine-wide flag under HKEY_LOCAL_MACHINE recording that the settings-file permissions
 * were applied. The flag is written as the string "True" and read back with Convert.ToBoolean.
 */
using Microsoft.Win32;
using System;

namespace ValteMex.Sftp.Shared
{
    public class RegistryHelper : IRegistryHelper
    {
        private const string KeyPath = @"SOFTWARE\ValteMex.Net\SCP Server";
        private const string SecurityPolicyValueName = "SecurityPolicyApplied";

        public void SetSecurityPolicyAppliedFlag()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                if (key == null)
                {
                    return;
                }

                key.SetValue(SecurityPolicyValueName, true.ToString(), RegistryValueKind.String);
            }
        }

        public bool IsSecurityPolicyApplied()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(KeyPath))
            {
                if (key != null)
                {
                    // A missing value gives null, which Convert.ToBoolean turns into false; a
                    // value that is not a boolean string throws FormatException.
                    return Convert.ToBoolean(key.GetValue(SecurityPolicyValueName));
                }
            }

            return false;
        }
    }
}
