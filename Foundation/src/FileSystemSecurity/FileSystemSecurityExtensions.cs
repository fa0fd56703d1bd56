using Foundation.Annotations;
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Foundation.FileSystemSecurity
{

    /// <summary>
    /// Provides specific extensions methods to improve access to file and directory settings.
    /// </summary>
    internal static class FileSystemSecurityExtensions
    {
        /// <summary>
        /// Ensures that the current user has full access rights on the specified directory.
        /// </summary>
        /// <param name="directoryInfo">Required. Because we act on an instance of the <see cref="DirectoryInfo"/> class.</param>
        /// <returns>A reference to this instance after the operation to enable fluent code.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", Justification = "Entire method is in try/catch bloc")]
        public static DirectoryInfo EnsureCurrentUserFullAccessRights(this DirectoryInfo directoryInfo)
        {
            // The argument check runs before the existence check, so a null still throws even
            // though a missing directory is silently ignored.
            Check.NotNull(directoryInfo, nameof(directoryInfo));

            // A directory that does not exist is returned unchanged, with no ACL or attribute
            // change.
            if (directoryInfo.Exists)
            {
                try
                {
                    // A token with no user SID skips the ACL step, but the read-only flag is still
                    // cleared.
                    SecurityIdentifier currentUserSid = WindowsIdentity.GetCurrent().User;

                    if (currentUserSid != null)
                    {
                        // Changes to this ACL copy take effect only when SetAccessControl writes
                        // it back below.
                        DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();

                        // NOTE: Current User SID is also one of Deny List then delete it
                        directorySecurity.RemoveAccessRule(new FileSystemAccessRule(currentUserSid, FileSystemRights.FullControl, AccessControlType.Deny));

                        // Only the FullControl deny entry for this SID is removed; allow entries
                        // and other accounts' entries stay as they were. The removal result is
                        // ignored, so having no such deny entry is not an error.
                        directoryInfo.SetAccessControl(directorySecurity);
                    }

                    // NOTE: Ensure that directory attribute isn't read only
                    directoryInfo.Attributes &= ~FileAttributes.ReadOnly;
                }
                catch (InvalidOperationException)
                {
                    // Silently ignore if platform not supporting where this operation can take place
                }
            }

            // The same instance is returned so calls can be chained. Only
            // InvalidOperationException is swallowed; other failures reach the caller.
            return directoryInfo;
        }

        /// <summary>
        /// Ensures that the current user has full access rights on the specified file.
        /// </summary>
        /// <param name="fileInfo">Required. Because we act on an instance of the <see cref="FileInfo"/> class.</param>
        /// <returns>A reference to this instance after the operation to enable fluent code.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults", Justification = "Entire method is in try/catch bloc")]
        public static FileInfo EnsureCurrentUserFullAccessRights(this FileInfo fileInfo)
        {
            // A null argument throws here even when the file would not exist.
            Check.NotNull(fileInfo, nameof(fileInfo));

            if (fileInfo.Exists)
            {
                try
                {
                    // This follows the same rules as the directory overload: the deny entry is
                    // removed only when a user SID is available.
                    SecurityIdentifier currentUserSid = WindowsIdentity.GetCurrent().User;

                    if (currentUserSid != null)
                    {
                        FileSecurity fileSecurity = fileInfo.GetAccessControl();

                        // NOTE: Current User SID is also one of Deny List then delete it
                        fileSecurity.RemoveAccessRule(new FileSystemAccessRule(currentUserSid, FileSystemRights.FullControl, AccessControlType.Deny));

                        fileInfo.SetAccessControl(fileSecurity);
                    }

                    // NOTE: Ensure that file attribute isn't read only
                    fileInfo.Attributes &= ~FileAttributes.ReadOnly;
                }
                catch (InvalidOperationException)
                {
                    // Silently ignore if platform not supporting where this operation can take place
                }
            }

            // The same instance is returned. A missing file is left untouched.
            return fileInfo;
        }
    }
}
