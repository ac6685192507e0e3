/*
 * Holds the server's configuration and stores it as an XML file at the path given by
 * SftpConstants. The constructor supplies defaults; ReadSettings starts from them and overrides
 * each value found in the file, and WriteSettings rebuilds the whole file from an instance.
 * Address lists pass through ValidateAddresses in their setters, so a bad address entry in the
 * file makes ReadSettings throw, and so does a bad port or root directory. Booleans and integers
 * that cannot be read fall back to defaults. Allowed operations are stored as one child element
 * per set flag under Ops.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml;

namespace ValteMex.Sftp.Shared
{
    [ComVisible(true)]
    [GuidAttribute("DE70E0FA-17D6-4b11-8828-AEF399904EF4")]
    public sealed class SftpServerSettings
    {
        /// <summary>
        /// Backing fields for the two validated address lists.
        /// </summary>
        private string[] _bindingAddresses;
        private string[] _blockedAddresses;
        private byte[] _privateKey;

        public SftpServerSettings()
        {
            _bindingAddresses = new string[] { "0.0.0.0", "::" };
            _blockedAddresses = new string[] { };
            PortNumber = 22;
            RootDirectory = @"C:\SFTP_Root";
            AllowScp = AllowSftp = true;
            AllowFileOverwrite = true;
            AutoRenameOnOverwrite = true;
            // A new instance allows every operation. When the settings file exists, ReadSettings
            // replaces this value, and it falls back to download and list only when no Ops flag is
            // set.
            AllowedOps = AllowedOperationFlags.All;
            AllowAnonymousLogin = false;
        }

        /// <summary>
        /// Represents the IP addresses or subnet that that the Sftp server
        /// will listen on.  These IP addresses or subnets are given in the form
        /// of type IPv4Address/SubnetMaskLength or IPv6Address/SubnetMaskLength.
        /// </summary>
        public string[] BindingAddresses
        {
            get
            {
                return _bindingAddresses;
            }
            set
            {
                // Null passes validation and is stored, and the controller and WriteSettings treat
                // null as an empty list. Invalid input throws before the assignment, so the
                // previous list stays in place.
                if (!ValidateAddresses(value))
                {
                    throw new ArgumentOutOfRangeException("BindingAddresses", 
                        "One or more IP addresses were improperly formatted:" + Environment.NewLine + String.Join(",", value));
                }

                _bindingAddresses = value;
            }
        }

        /// <summary>
        /// Represents the IP addresses or subnet that that the Sftp server
        /// will reject connection request from.  These IP addresses or subnets are given in the form
        /// of type IPv4Address/SubnetMaskLength or IPv6Address/SubnetMaskLength.
        /// </summary>
        public string[] BlockedAddresses
        {
            get
            {
                return _blockedAddresses;
            }
            set
            {
                // Same checks as BindingAddresses; invalid input leaves the previous list
                // unchanged.
                if (!ValidateAddresses(value))
                {
                    throw new ArgumentOutOfRangeException("BlockedAddresses", 
                        "One or more IP addresses were improperly formatted." + Environment.NewLine + String.Join(",", value));
                }

                _blockedAddresses = value;
            }
        }

        public ushort PortNumber { get; set; }

        public string RootDirectory { get; set; }

        public bool AllowScp { get; set; }

        public bool AllowSftp { get; set; }

        public AllowedOperationFlags AllowedOps { get; set; }

        public bool AllowFileOverwrite { get; set; }

        public bool AllowAnonymousLogin { get; set; }

        public bool AutoRenameOnOverwrite { get; set; }

        public SftpUsers Users { get; set; }

        /// <summary>
        /// Zero is the default both here and when the file lacks the value or it cannot be parsed.
        /// </summary>
        public int ClientAliveInterval { get; set; } = 0;

        public static bool ValidateAddresses(string[] addresses)
        {
            if (addresses == null)
            {
                return true;
            }

            foreach (string address in addresses)
            {
                if (String.IsNullOrEmpty(address) || String.IsNullOrEmpty(address.Trim()))
                {
                    // Don't validate blank entries.
                    continue;
                }

                IPAddress addrObj;

                if (address.Contains("/"))
                {
                    // We've got a subnet.

                    string[] parts = address.Trim().Split('/');

                    if (parts.Length != 2)
                    {
                        return false;
                    }

                    // Validate IP address
                    if (!IPAddress.TryParse(parts[0].Trim(), out addrObj))
                    {
                        return false;
                    }

                    // Validate subnet's prefix length
                    int prefixLength;

                    // TryParse accepts a leading sign, so "-1" parses and is then rejected by the
                    // negative check below.
                    if (!Int32.TryParse(parts[1].Trim(), out prefixLength))
                    {
                        return false;
                    }

                    if (prefixLength < 0)
                    {
                        return false;
                    }

                    // IPv4 allows prefixes 0 to 32 and IPv6 allows 0 to 128; any other address
                    // family is rejected.
                    switch (addrObj.AddressFamily)
                    {
                        case AddressFamily.InterNetwork:
                            if (prefixLength > 32)
                            {
                                return false;
                            }

                            break;

                        case AddressFamily.InterNetworkV6:
                            if (prefixLength > 128)
                            {
                                return false;
                            }

                            break;
                        default:
                            return false;
                    }
                }
                else
                {
                    // This should just be a stand-alone IP address.
                    if (!IPAddress.TryParse(address.Trim(), out addrObj))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public static SftpServerSettings ReadSettings()
        {
            // Starts from the constructor defaults, so a missing file, or XML that fails to parse,
            // yields a default instance rather than an error.
            SftpServerSettings result = new SftpServerSettings();

            // read settings

            string pathToSettings = SftpConstants.GetFullPathToSettings();

            if (!File.Exists(pathToSettings))
            {
                return result;
            }

            XmlDocument doc = new XmlDocument();
            // A null resolver stops the loader from fetching external resources, such as DTDs,
            // that the file refers to.
            doc.XmlResolver = null;

            try
            {
                // Only XmlException is caught; I/O errors, such as a locked file, still propagate
                // to the caller.
                doc.Load(pathToSettings);
            }
            catch (XmlException)
            {
                return result;
            }

            XmlElement elem = (XmlElement)doc.SelectSingleNode("Settings/BindingAddresses");

            if (elem != null)
            {
                // An empty element splits into one empty entry, which validation skips and
                // IsBoundTo treats as matching nothing, so an empty BindingAddresses element binds
                // no address. Entries are not trimmed here; ValidateAddresses and IsBoundTo trim
                // each one themselves.
                result.BindingAddresses = (elem.InnerText ?? String.Empty).Trim().Split(',');
            }

            elem = (XmlElement)doc.SelectSingleNode("Settings/BlockedAddresses");

            if (elem != null)
            {
                result.BlockedAddresses = (elem.InnerText ?? String.Empty).Trim().Split(',');
            }

            elem = (XmlElement)doc.SelectSingleNode("Settings/PortNumber");

            if (elem != null)
            {
                ushort portNum;

                // Non-numeric or out-of-range text, such as 70000 or "ssh", throws here instead of
                // falling back to the default port.
                if (ushort.TryParse((elem.InnerText ?? String.Empty).Trim(), out portNum))
                {
                    result.PortNumber = portNum;
                }
                else
                {
                    throw new FormatException("Unable to read port number from string \"" + elem.InnerText + "\".");
                }
            }

            elem = (XmlElement)doc.SelectSingleNode("Settings/RootDirectory");

            if (elem != null)
            {
                // The path must be absolute, such as D:\Data; a relative path such as Data\Root
                // throws.
                if (Path.IsPathRooted((elem.InnerText ?? String.Empty).Trim()))
                {
                    // The drive type of the path's root is looked up, and a mapped network drive
                    // is refused.
                    if (new DriveInfo(Path.GetPathRoot(elem.InnerText.Trim())).DriveType == DriveType.Network)
                    {
                        throw new FormatException("Specified RootDirectory \"" + elem.InnerText.Trim() + "\" is mapped network drive.");
                    }

                    result.RootDirectory = elem.InnerText.Trim();
                }
                else
                {
                    throw new FormatException("Specified RootDirectory \"" + elem.InnerText.Trim() + "\" is not an absolute path.");
                }
            }

            // Each flag falls back to the default passed to ReadBool when the element is missing,
            // blank, or not "True" or "False" in any letter case.
            elem = (XmlElement)doc.SelectSingleNode("Settings/AllowScp");
            result.AllowScp = ReadBool(elem, true);

            elem = (XmlElement)doc.SelectSingleNode("Settings/AllowSftp");
            result.AllowSftp = ReadBool(elem, true);

            elem = (XmlElement)doc.SelectSingleNode("Settings/AllowFileOverwrite");
            result.AllowFileOverwrite = ReadBool(elem, true);

            elem = (XmlElement)doc.SelectSingleNode("Settings/AutoRenameOnOverwrite");
            result.AutoRenameOnOverwrite = ReadBool(elem, true);

            elem = (XmlElement)doc.SelectSingleNode("Settings/AllowAnonymousLogin");
            result.AllowAnonymousLogin = ReadBool(elem, false);

            elem = (XmlElement)doc.SelectSingleNode("Settings/ClientAliveInterval");
            result.ClientAliveInterval = ReadInt(elem, 0);

            // Ops flags are built up from None rather than from the constructor's All, so a file
            // that lists some operations enables only those.
            AllowedOperationFlags ops = AllowedOperationFlags.None;

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/UploadFile");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.UploadFile; }

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/DownloadFile");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.DownloadFile; }

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/RenameFile");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.RenameFile; }

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/ListDir");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.ListDir; }

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/DeleteFile");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.DeleteFile; }

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/CreateDir");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.CreateDir; }

            elem = (XmlElement)doc.SelectSingleNode("Settings/Ops/RemoveDir");
            if (ReadBool(elem, false)) { ops = ops | AllowedOperationFlags.RemoveDir; }

            // Users stays null when the element is absent, and WriteSettings then writes no Users
            // element.
            XmlElement userNode = (XmlElement)doc.SelectSingleNode("Settings/Users");
            if (userNode != null)
            {
                result.Users = new SftpUsers(userNode);
            }

            // A file with no enabled Ops, including one with no Ops element at all, falls back to
            // download plus list.
            if (ops == AllowedOperationFlags.None)
            {
                ops = AllowedOperationFlags.DownloadFile | AllowedOperationFlags.ListDir;
            }
            result.AllowedOps = ops;

            return result;
        }

        public static void WriteSettings(SftpServerSettings settings)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            // Elements are written in a fixed order under a Settings root; ReadSettings looks each
            // one up by path, so the order only affects the layout of the file.
            doc.AppendChild(doc.CreateElement("Settings"));
            XmlElement elem = doc.CreateElement("BindingAddresses");
            // A null list is written as empty text, which ReadSettings reads back as a single
            // blank entry.
            elem.InnerText = String.Join(",", settings.BindingAddresses ?? new string[] { });
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("BlockedAddresses");
            doc.DocumentElement.AppendChild(elem);
            elem.InnerText = String.Join(",", settings.BlockedAddresses ?? new string[] { });

            elem = doc.CreateElement("PortNumber");
            elem.InnerText = settings.PortNumber.ToString();
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("RootDirectory");
            doc.DocumentElement.AppendChild(elem);
            // A null RootDirectory writes an empty element, which ReadSettings rejects as not
            // being an absolute path.
            elem.InnerText = settings.RootDirectory;

            elem = doc.CreateElement("AllowScp");
            // bool.ToString gives "True" or "False", and ReadBool parses these back.
            elem.InnerText = settings.AllowScp.ToString();
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("ClientAliveInterval");
            elem.InnerText = settings.ClientAliveInterval.ToString();
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("AllowSftp");
            elem.InnerText = settings.AllowSftp.ToString();
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("AllowFileOverwrite");
            elem.InnerText = settings.AllowFileOverwrite.ToString();
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("AllowAnonymousLogin");
            elem.InnerText = settings.AllowAnonymousLogin.ToString();
            doc.DocumentElement.AppendChild(elem);

            elem = doc.CreateElement("AutoRenameOnOverwrite");
            elem.InnerText = settings.AutoRenameOnOverwrite.ToString();
            doc.DocumentElement.AppendChild(elem);

            if (settings.Users != null)
            {
                elem = doc.CreateElement("Users");
                doc.DocumentElement.AppendChild(elem);

                settings.Users.Serialize(elem);
            }

            elem = doc.CreateElement("Ops");
            doc.DocumentElement.AppendChild(elem);

            // Each set flag becomes an element named after the flag, such as UploadFile, holding
            // "True". Cleared flags are left out, and ReadSettings reads a missing flag as false.
            // These are the same seven paths that ReadSettings queries.
            foreach (AllowedOperationFlags opFlag in new AllowedOperationFlags[]{
                AllowedOperationFlags.UploadFile, AllowedOperationFlags.DownloadFile,
                AllowedOperationFlags.RenameFile, AllowedOperationFlags.ListDir,
                AllowedOperationFlags.DeleteFile, AllowedOperationFlags.CreateDir,
                AllowedOperationFlags.RemoveDir
            })
            {
                // Any bits of AllowedOps outside these seven are not written, so they are not
                // present after the next read.
                if ((settings.AllowedOps & opFlag) != 0)
                {
                    elem = doc.CreateElement(opFlag.ToString());
                    elem.InnerText = true.ToString();

                    // LastChild is the Ops element appended just above, because nothing else is
                    // appended to the root inside this loop.
                    doc.DocumentElement.LastChild.AppendChild(elem);
                }
            }

            // The folder is created first because XmlTextWriter does not create missing
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(SftpConstants.GetFullPathToSettings()));

            // A null encoding gives UTF-8 output, and any existing file at this path is
            // overwritten.
            using (XmlTextWriter writer = new XmlTextWriter(SftpConstants.GetFullPathToSettings(), null))
            {
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;
                doc.WriteTo(writer);
                writer.Close();
            }
        }

        /// <summary>
        /// Returns defaultVal for a missing element, blank text, or text that Boolean.TryParse
        /// rejects, such as "yes" or "1".
        /// </summary>
        private static bool ReadBool(XmlElement elem, bool defaultVal)
        {
            if (elem == null)
            {
                return defaultVal;
            }

            if ((elem.InnerText ?? String.Empty).Trim().Length == 0)
            {
                return defaultVal;
            }

            bool result;
            if (Boolean.TryParse(elem.InnerText.Trim(), out result))
            {
                return result;
            }

            return defaultVal;
        }

        /// <summary>
        /// Uses the same fallback rules as ReadBool; for example, "30" gives 30, while "30s" or
        /// blank text gives defaultVal.
        /// </summary>
        private static int ReadInt(XmlElement elem, int defaultVal)
        {
            if (elem == null)
            {
                return defaultVal;
            }

            if ((elem.InnerText ?? String.Empty).Trim().Length == 0)
            {
                return defaultVal;
            }

            int result;
            if (Int32.TryParse(elem.InnerText.Trim(), out result))
            {
                return result;
            }

            return defaultVal;
        }
    }
}
