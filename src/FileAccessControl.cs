/*
 * Replaces a file's access list with rules for a set of well-known accounts and cuts off inherited
 * permissions, so only the listed accounts keep the given rights.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ValteMex.Sftp.Shared
{
    public class FileAccessControl : IFileAccessControl
    {
        public void Apply(string filePath, WellKnownSidType[] sidTypes, FileSystemRights rights, AccessControlType accessType)
        {
            FileSecurity fileSecurity = new FileSecurity();

            foreach (WellKnownSidType sidType in sidTypes)
            {
                fileSecurity.AddAccessRule(CreateAllowFileAccessRule(sidType, rights, accessType));
            }

            // Protecting the list and discarding inherited rules leaves only the rules added
            // above; without it, permissions inherited from the parent folder would still apply.
            fileSecurity.SetAccessRuleProtection(true, false);

            File.SetAccessControl(filePath, fileSecurity);
        }

        private FileSystemAccessRule CreateAllowFileAccessRule(WellKnownSidType sidType, FileSystemRights rights, AccessControlType accessType)
        {
            // A null domain is accepted here for well-known SIDs that are not relative to a
            // domain.
            SecurityIdentifier sid = new SecurityIdentifier(sidType, null);
            return new FileSystemAccessRule(sid, rights, accessType);
        }
    }
}
