/*
 * Bit flags for permitted client operations, combined with bitwise OR and tested with bitwise AND.
 */
using System;
using System.Runtime.InteropServices;

namespace ValteMex.Sftp.Shared
{
    /// <summary>
    /// Allowed client operations.
    /// </summary>
    [Flags]
    [ComVisible(true)]
    [Guid("287FEC08-4C0C-463b-8121-7964B32BC68C")]
    public enum AllowedOperationFlags
    {
        None = 0,
        UploadFile = 1,
        DownloadFile = 2,
        RenameFile = 4,
        ListDir = 8,
        DeleteFile = 16,
        CreateDir = 32,
        RemoveDir = 64,
        /// <summary>
        /// 127 is the sum 1+2+4+8+16+32+64, so every operation flag is set.
        /// </summary>
        All = 127
    }
}
