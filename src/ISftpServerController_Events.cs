/*
 * COM event interface through which clients receive log messages and settings-reload notices.
 */
using System;
using System.Runtime.InteropServices;

namespace ValteMex.Sftp.Shared
{
    [ComVisible(true)]
    [Guid("90E725D9-07F6-4587-8695-6EECE225F81B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISftpServerController_Events 
    {
        /// <summary>
        /// Fixed DispIds let late-bound IDispatch clients bind each event by its number.
        /// </summary>
        [DispId(0)]
        void LogMessage(LogMessageType msgType, SessionType sessionType, string message);

        [DispId(1)]
        void SettingsReloaded(DateTime reloadTime);
    }
}
