// Stand-in for System.ServiceProcess.ServiceInstaller: registers the installer's assembly as a service
// under HKLM\SYSTEM\CurrentControlSet\Services\<name>, where Windows keeps its services.
using System.Collections;
using System.Configuration.Install;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public class ServiceInstaller : Installer
    {
        public string ServiceName { get; set; }

        public override void Install(IDictionary stateSaver)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServiceController.ServicesKeyPath + ServiceName))
            {
                // The image path is the assembly of the concrete installer type, not the path the
                // Windows ServiceInstaller takes from its install context.
                key.SetValue(ServiceController.ImagePathValueName, GetType().Assembly.Location);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            Registry.LocalMachine.DeleteSubKeyTree(ServiceController.ServicesKeyPath + ServiceName, false);
        }

        public override void Rollback(IDictionary savedState)
        {
            Uninstall(savedState);
        }
    }
}
