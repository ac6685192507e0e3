/*
 * Collects the fixed names, file names, timings and port list used by the server, its service
 * installer and COM clients. It also builds the settings file path under the machine-wide
 * application data folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace ValteMex.Sftp.Shared
{
    [ComVisible(true)]
    [GuidAttribute("76E721F8-579D-45fd-8F2C-DD9E6EF6F40F")]
    public static class SftpConstants
    {
        /// <summary>
        /// This is a property rather than a const; the controller uses it as the Windows service
        /// name.
        /// </summary>
        public static string SERVER_NAME
        {
            get
            {
                return "ValteMex SFTP Server";
            }
        }

        public const string SETTINGS_FILENAME = "sftp_cfg.xml";
        public const string PRIVATE_KEY_FILENAME_RSA = "sftp.rsa";
        public const string PRIVATE_KEY_FILENAME_DSA = "sftp.dsa";
        public const string SERVER_DISPLAY_NAME = "ValteMex SFTP/SCP Server";
        public const string SERVER_DESC = "Provides SFTP and SCP services.";
        public const string SERVICE_EXE_NAME = "ValteMexSftpServer.exe";

        /// <summary>
        /// Number of milliseconds to wait before newly written settings are applied to new client sessions.
        /// </summary>
        public const double SETTINGS_RELOAD_WAIT = 10000;
        public static readonly TimeSpan WATCHDOG_INTERVAL = TimeSpan.FromSeconds(5);

        // All ports must be on 270xx
        public static readonly ushort[] CHANNEL_NUMS = new ushort[] { 27042, 27043, 27044, 27045, 27046, 27047, 27048, 27049, 27050, 27051 };

        public static string GetFullPathToSettings()
        {
            // The nested Combine puts the file in a fixed subfolder of the common application data
            // folder, and WriteSettings creates that subfolder if it is missing.
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValteMex"), SETTINGS_FILENAME);
        }
    }
}
