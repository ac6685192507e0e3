using System;
using System.Runtime.InteropServices;

namespace ValteMex.Sftp.Shared
{
    /// <summary>
    /// Type of log message.
    /// </summary>
    [ComVisible(true)]
    [Guid("013051A5-928B-4eec-95C9-FD4C3C1B6784")]
    public enum LogMessageType
    {
        /// <summary>
        /// Uncategorized message.
        /// </summary>
        General,

        /// <summary>
        /// Logon attempt.
        /// </summary>
        Logon,
        
        /// <summary>
        /// Failed logon.
        /// </summary>
        LogonFail,

        /// <summary>
        /// Successful file upload.
        /// </summary>
        FileUpload,

        /// <summary>
        /// Failed file upload.
        /// </summary>
        FileUploadFail,

        /// <summary>
        /// Successful file download.
        /// </summary>
        FileDownload,

        /// <summary>
        /// Failed file download.
        /// </summary>
        FileDownloadFail,

        /// <summary>
        /// Successful deleting of file.
        /// </summary>
        FileDelete,

        /// <summary>
        /// Failed delete of file.
        /// </summary>
        FileDeleteFail,

        /// <summary>
        /// Successful renaming of file.
        /// </summary>
        FileRename,

        /// <summary>
        /// Failed renaming of file.
        /// </summary>
        FileRenameFail,

        /// <summary>
        /// Successfull listing of directory.
        /// </summary>
        DirectoryListing,

        /// <summary>
        /// Failed listing of directory.
        /// </summary>
        DirectoryListingFail,

        /// <summary>
        /// Successful creation of directory.
        /// </summary>
        DirectoryCreate,

        /// <summary>
        /// Failed creation of directory.
        /// </summary>
        DirectoryCreateFail,

        /// <summary>
        /// Successfull deleting of directory.
        /// </summary>
        DirectoryDelete,

        /// <summary>
        /// Failed deleting of directory.
        /// </summary>
        DirectoryDeleteFail,
    };

}
