// Stand-in for System.Configuration.Install.AssemblyInstaller of the .NET Framework's installer framework:
// runs each public [RunInstaller(true)] Installer type of an assembly.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace System.Configuration.Install
{
    public class AssemblyInstaller : Installer
    {
        private readonly string path;

        /// <summary>
        /// commandLine is dropped in this stub, unlike the .NET Framework AssemblyInstaller, which
        /// passes it on to the installation context; UseNewContext below is likewise never read.
        /// </summary>
        public AssemblyInstaller(string path, string[] commandLine)
        {
            this.path = path;
        }

        public bool UseNewContext { get; set; }

        public override void Install(IDictionary stateSaver)
        {
            foreach (Installer installer in CreateInstallers())
            {
                installer.Install(stateSaver);
            }
        }

        public override void Commit(IDictionary savedState)
        {
            foreach (Installer installer in CreateInstallers())
            {
                installer.Commit(savedState);
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            foreach (Installer installer in CreateInstallers())
            {
                installer.Uninstall(savedState);
            }
        }

        public override void Rollback(IDictionary savedState)
        {
            foreach (Installer installer in CreateInstallers())
            {
                installer.Rollback(savedState);
            }
        }

        private IEnumerable<Installer> CreateInstallers()
        {
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                var runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));

                if (runInstaller != null && runInstaller.RunInstaller && typeof(Installer).IsAssignableFrom(type))
                {
                    yield return (Installer)Activator.CreateInstance(type);
                }
            }
        }
    }
}
