// Stand-in for System.ServiceProcess.ServiceController of the Windows Service Control Manager:
// a service is a registry key written by ServiceInstaller, and runs as `mono <ImagePath>`.
using System.Diagnostics;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceController : IDisposable
    {
        internal const string ServicesKeyPath = @"SYSTEM\CurrentControlSet\Services\";
        internal const string ImagePathValueName = "ImagePath";
        private const string ProcessIdValueName = "ProcessId";

        private readonly string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public string ServiceName
        {
            get
            {
                using (OpenServiceKey(false))
                {
                    return name;
                }
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                using (RegistryKey key = OpenServiceKey(false))
                {
                    using (Process process = GetProcess(key))
                    {
                        // Status is read afresh on each get and is only ever Running or Stopped
                        // here, whereas the Windows ServiceController caches it until Refresh and
                        // also reports pending states.
                        return process != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
                    }
                }
            }
        }

        public void Start()
        {
            using (RegistryKey key = OpenServiceKey(true))
            {
                var startInfo = new ProcessStartInfo("mono", "\"" + key.GetValue(ImagePathValueName) + "\"");
                startInfo.UseShellExecute = false;

                using (Process process = Process.Start(startInfo))
                {
                    key.SetValue(ProcessIdValueName, process.Id);
                }
            }
        }

        /// <summary>
        /// Stopping a service that is not running just clears the process id here, whereas the
        /// Windows ServiceController throws InvalidOperationException.
        /// </summary>
        public void Stop()
        {
            using (RegistryKey key = OpenServiceKey(true))
            {
                using (Process process = GetProcess(key))
                {
                    if (process != null)
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }

                key.DeleteValue(ProcessIdValueName, false);
            }
        }

        public void Dispose()
        {
        }

        private RegistryKey OpenServiceKey(bool writable)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(ServicesKeyPath + name, writable);

            if (key == null)
            {
                throw new InvalidOperationException("Service " + name + " was not found on this computer.");
            }

            return key;
        }

        private static Process GetProcess(RegistryKey key)
        {
            object processId = key.GetValue(ProcessIdValueName);

            if (processId == null)
            {
                return null;
            }

            try
            {
                Process process = Process.GetProcessById((int)processId);
                return process.HasExited ? null : process;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
