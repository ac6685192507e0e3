/*
 * Reports whether FIPS-only cryptography is enforced by trying once to create an MD5 provider. Any
 * exception counts as enforced, and the answer is cached in two static fields.
 */
using System;
using System.Security.Cryptography;

namespace ValteMex.Sftp.Shared
{
    public static class FIPSHelper
    {
        private static bool _checked;
        private static bool _result;

        public static bool FIPSRestrictionEnabled
        {
            get
            {
                if (_checked)
                {
                    return _result;
                }

                // Marked before probing, so every later read returns the cached answer without
                // creating another provider.
                _checked = true;

                try
                {
#pragma warning disable SCS0006 // Weak hashing function is unsafe
                    new MD5CryptoServiceProvider();
#pragma warning restore SCS0006 // Weak hashing function is unsafe
                    _result = false;
                }
                catch (Exception)
                {
                    _result = true;
                }

                return _result;
            }
        }
    }
}
