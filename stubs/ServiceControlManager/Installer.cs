// Stand-in for System.Configuration.Install.Installer of the .NET Framework's installer framework.
using System.Collections;

namespace System.Configuration.Install
{
    /// <summary>
    /// Every method here does nothing, unlike the .NET Framework Installer, which runs its child
    /// Installers collection.
    /// </summary>
    public class Installer
    {
        public virtual void Install(IDictionary stateSaver)
        {
        }

        public virtual void Commit(IDictionary savedState)
        {
        }

        public virtual void Uninstall(IDictionary savedState)
        {
        }

        public virtual void Rollback(IDictionary savedState)
        {
        }
    }
}
