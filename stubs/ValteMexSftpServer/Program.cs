// Stand-in for the server's service: installs as SftpConstants.SERVER_NAME and, once started, runs until it is stopped.
using System.ComponentModel;
using System.ServiceProcess;
using System.Threading;
using ValteMex.Sftp.Shared;

namespace ValteMexSftpServer
{
    [RunInstaller(true)]
    public class ServerInstaller : ServiceInstaller
    {
        public ServerInstaller()
        {
            ServiceName = SftpConstants.SERVER_NAME;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
