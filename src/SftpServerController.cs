/*
 * Manages the server's Windows service and its settings for callers, COM clients among them. It
 * reads and writes settings through SftpServerSettings and queries service state with
 * ServiceController. It starts and stops the service, and it installs or removes it by running the
 * installers in the service executable that sits beside this assembly. BoundAddresses matches each
 * local unicast address against the configured binding entries, and it does so only while the
 * service is running. Most operations return false rather than throwing when the service is
 * missing or in the wrong state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace ValteMex.Sftp.Shared
{
    [ComVisible(true)]
    [GuidAttribute("00D515CD-C0E0-4499-B424-CB98C22575E2")]
    [ComSourceInterfaces(typeof(ISftpServerController_Events))]
    public sealed class SftpServerController
    {
        private static ushort _lastWorkingPort = 0;

        public void SetSettings(SftpServerSettings settings)
        {
            SftpServerSettings.WriteSettings(settings);
        }

        public SftpServerSettings GetSettings()
        {
            return SftpServerSettings.ReadSettings();
        }

        public bool IsInstalled
        {
            get
            {
                using (ServiceController sCon = new ServiceController(SftpConstants.SERVER_NAME))
                {
                    try
                    {
                        // Reading ServiceName for a service that does not exist throws
                        // InvalidOperationException, and that is how a missing service becomes
                        // false.
                        return !string.IsNullOrEmpty(sCon.ServiceName);
                    }
                    catch (InvalidOperationException)
                    {
                        return false;
                    }
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                try
                {
                    using (ServiceController sCon = new ServiceController(SftpConstants.SERVER_NAME))
                    {
                        // This check is made before Status is read, so an uninstalled service
                        // returns false. Any other error while reading Status also ends in false
                        // through the catch below.
                        if (!IsInstalled)
                        {
                            return false;
                        }

                        return (sCon.Status == ServiceControllerStatus.Running);
                    }
                }
                catch (Exception) { }

                return false;
            }
        }

        [ComVisible(false)]
        public List<IPAddress> BoundAddresses
        {
            get
            {
                var result = new List<IPAddress>();

                if (!IsRunning)
                {
                    return result;
                }

                // A null binding list is treated as empty, so no address is reported.
                string[] bindingAddresses = GetSettings().BindingAddresses ?? new string[] { };

                foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    foreach (UnicastIPAddressInformation unicastAddress in networkInterface.GetIPProperties().UnicastAddresses)
                    {
                        IPAddress ip = unicastAddress.Address;

                        // Contains keeps an address that appears on several interfaces only once;
                        // Array.Exists stops at the first matching entry.
                        if (!result.Contains(ip) && Array.Exists(bindingAddresses, bindingAddress => IsBoundTo(ip, bindingAddress)))
                        {
                            result.Add(ip);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Tells whether a local address is named by a binding address: a single address, a subnet
        /// given as address/prefix length, or 0.0.0.0 or :: for every address of their family.
        /// </summary>
        private static bool IsBoundTo(IPAddress ip, string bindingAddress)
        {
            // Blank entries match nothing.
            if (String.IsNullOrEmpty(bindingAddress) || String.IsNullOrEmpty(bindingAddress.Trim()))
            {
                return false;
            }

            string[] parts = bindingAddress.Trim().Split('/');
            // Entries arrive through the BindingAddresses setter, which checks that each non-blank
            // entry parses and that its prefix is in range for its family.
            IPAddress network = IPAddress.Parse(parts[0].Trim());

            if (network.AddressFamily != ip.AddressFamily)
            {
                return false;
            }

            // A wildcard matches any address of the same family, which was checked above, whatever
            // prefix follows it.
            if (network.Equals(IPAddress.Any) || network.Equals(IPAddress.IPv6Any))
            {
                return true;
            }

            byte[] ipBytes = ip.GetAddressBytes();
            byte[] networkBytes = network.GetAddressBytes();
            // With no prefix every bit must match: 32 bits for IPv4, 128 bits for IPv6.
            int prefixLength = (parts.Length == 2) ? Int32.Parse(parts[1].Trim()) : ipBytes.Length * 8;

            for (int bit = 0; bit < prefixLength; bit++)
            {
                // Selects the bit within its byte; for example, bit 10 gives mask 0x20 in byte 1.
                int mask = 0x80 >> (bit % 8);

                if ((ipBytes[bit / 8] & mask) != (networkBytes[bit / 8] & mask))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Exposes the BoundAddresses property as something that is exposable through COM.
        /// </summary>
        public string[] BoundAddressStrings
        {
            get
            {
                List<string> result = new List<string>();

                List<IPAddress> boundAddrs = this.BoundAddresses;

                if (boundAddrs != null)
                {
                    foreach (IPAddress ip in boundAddrs)
                    {
                        result.Add(ip.ToString());
                    }
                }

                return result.ToArray();
            }
        }

        public bool Start()
        {
            using (ServiceController sCon = new ServiceController(SftpConstants.SERVER_NAME))
            {
                if (!IsInstalled)
                {
                    return false;
                }

                // Only a stopped service is started. A start that is already pending counts as
                // success, and any other status returns false without any action.
                if (sCon.Status == ServiceControllerStatus.Stopped)
                {
                    // Start only requests the start and returns without waiting for the Running
                    // status.
                    sCon.Start();
                    return true;
                }
                else if (sCon.Status == ServiceControllerStatus.StartPending)
                {
                    return true;
                }
            }

            return false;
        }

        public bool Stop()
        {
            using (ServiceController sCon = new ServiceController(SftpConstants.SERVER_NAME))
            {
                if (!IsInstalled)
                {
                    return false;
                }

                // Only a running service is stopped, and Stop does not wait for the service to
                // finish stopping. Paused or pending states return false.
                if (sCon.Status == ServiceControllerStatus.Running)
                {
                    sCon.Stop();
                    return true;
                }
            }

            return false;
        }

        public bool Install()
        {
            if (IsInstalled)
            {
                return false;
            }

            // The service executable must be in the same folder as this assembly.
            string fileName = this.GetType().Assembly.Location;
            fileName = Path.GetDirectoryName(fileName);
            fileName = Path.Combine(fileName, SftpConstants.SERVICE_EXE_NAME);

            if (!File.Exists(fileName))
            {
                return false;
            }

            // An empty /logfile= value and /logtoconsole=false are passed to the installer
            // context; UseNewContext gives this run a context of its own.
            AssemblyInstaller myInstaller = new AssemblyInstaller(fileName, new string[] { "/logfile=", "/logtoconsole=false" });
            myInstaller.UseNewContext = true;

            // One state dictionary is shared by Install, Commit and, on failure, Rollback, so the
            // rollback can undo whatever the install recorded.
            IDictionary savedState = new Hashtable();
            try
            {
                myInstaller.Install(savedState);
                myInstaller.Commit(savedState);
            }
            catch (Exception)
            {
                try
                {
                    // Rollback errors are ignored, so the caller still receives only false.
                    myInstaller.Rollback(savedState);
                }
                catch (Exception) { }

                return false;
            }
            return true;
        }

        public bool Uninstall()
        {
            if (!IsInstalled)
            {
                return false;
            }

            string fileName = this.GetType().Assembly.Location;
            fileName = Path.GetDirectoryName(fileName);
            fileName = Path.Combine(fileName, SftpConstants.SERVICE_EXE_NAME);

            if (!File.Exists(fileName))
            {
                return false;
            }

            // Stop only requests the stop and does not wait for the service to finish stopping.
            if (IsRunning)
            {
                Stop();
            }

            AssemblyInstaller myInstaller = new AssemblyInstaller(fileName, new string[] { "/logfile=", "/logtoconsole=false" });
            myInstaller.UseNewContext = true;

            try
            {
                myInstaller.Uninstall(null);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
