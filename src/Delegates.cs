/*
 * Callback signature for reporting an error message together with its exception.
 */
using System;

namespace ValteMex.Sftp.Shared
{
    public delegate void ErrorLogger(string message, Exception ex);
}
