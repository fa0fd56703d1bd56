using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security.AccessControl;
using Foundation.Annotations;

namespace Foundation.Installer.Common
{
    /// <summary>
    /// The constant values of simple <see cref="AccessControlType"/> rights for <see cref="Filesystem"/> objects.
    /// </summary>
    /// <see cref="http://technet.microsoft.com/en-us/library/cc725958.aspx"/>
    public static class SimpleRights
    {
        #region Constants

        /// <summary>
        /// Allow full control.
        /// </summary>
        /// <see cref="FileSystemRights.FullControl"/>
        public const string Full = "F";

        /// <summary>
        /// Allow modify.
        /// </summary>
        /// <see cref="FileSystemRights.Modify"/>
        public const string Modify = "M";

        /// <summary>
        /// Allow uses to view folder contents, traverse its subfolders, and run programs.
        /// </summary>
        /// <see cref="FileSystemRights.ReadAndExecute"/>
        public const string ReadAndExecute = "RX";

        /// <summary>
        /// Allow uses to view folder contents, traverse its subfolders, and open files.
        /// </summary>
        public const string ReadOnly = "R";

        /// <summary>
        /// Allow uses to create files and write data to files.
        /// </summary>
        public const string WriteOnly = "W";

        #endregion
        #region Methods

        /// <summary>
        /// Translates the simple rights to <see cref="AccessControlType"/> access control string.
        /// </summary>
        /// <param name="rights">Simple rights flags.</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid simple right constants.</exception>
        /// <exception cref="System.ArgumentException">
        /// Please specify valid simple right constants.
        /// or
        /// Please specify valid simple right constants.
        /// </exception>
        [DebuggerStepThrough]
        public static string Create([NotNull] params string[] rights)
        {
            // An empty or null array is rejected before building the string.
            Check.NotEmpty(rights, nameof(rights));

            // The set drops duplicates, and blank entries are skipped below. Example: ("R", "W",
            // "R") becomes "(RW)".
            var accessControlSB = new HashSet<string>();
            foreach (string right in rights)
            {
                if (!string.IsNullOrWhiteSpace(right))
                {
                    accessControlSB.Add(right);
                }
            }

            // The output order follows HashSet enumeration, which is not guaranteed to match the
            // input order.
            return $"({string.Join(string.Empty, accessControlSB)})";
        }

        #endregion
    }
}
