// Stand-in for System.ServiceProcess.ServiceControllerStatus of the Windows Service Control Manager.
namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        Running = 4
    }
}
