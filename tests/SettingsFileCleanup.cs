/*
 * The constructor and Dispose both delete the folder holding the settings file, and
 * WriteSettingsFile recreates that folder before writing raw text, so tests can feed the reader
 * any XML, broken or not.
 */
using System;
using System.IO;

namespace ValteMex.Sftp.Shared.Tests
{
    /// <summary>
    /// Starts and ends each test without the settings file's folder, as on a fresh machine.
    /// </summary>
    public abstract class SettingsFileCleanup : IDisposable
    {
        private static readonly string SettingsFolder = Path.GetDirectoryName(SftpConstants.GetFullPathToSettings());

        protected SettingsFileCleanup()
        {
            DeleteSettingsFolder();
        }

        protected static void WriteSettingsFile(string xml)
        {
            Directory.CreateDirectory(SettingsFolder);
            File.WriteAllText(SftpConstants.GetFullPathToSettings(), xml);
        }

        public virtual void Dispose()
        {
            DeleteSettingsFolder();
        }

        private static void DeleteSettingsFolder()
        {
            if (Directory.Exists(SettingsFolder))
            {
                // The delete is recursive, so anything else in that folder goes too, not just the
                // settings file.
                Directory.Delete(SettingsFolder, true);
            }
        }
    }
}
