/*
 * Exposes facts about the running bundle file, all derived from the path the WiX engine reports as
 * the bundle's original source. The MD5 and size properties read that path again on each access,
 * so they reflect the file as it is at call time, not when the object was built.
 */
using System.IO;

using Foundation.Installer.Bootstrapper.Utilities;
using Foundation.Annotations;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Foundation.Installer.Bootstrapper.Services
{
    /// <summary>
    /// Bundle properties.
    /// </summary>
    internal sealed class BundleProperties : IBundleProperties
    {
        private readonly BootstrapperApplication _bootstrapperApplication;

        /// <summary>
        /// Initializes a new instance of the <see cref="BundleProperties"/> class.
        /// </summary>
        /// <param name="bootstrapperApplication">Bootstrapper application.</param>
        public BundleProperties(BootstrapperApplication bootstrapperApplication)
        {
            bootstrapperApplication.NotNull("bootstrapperApplication");
            _bootstrapperApplication = bootstrapperApplication;
        }

        /// <summary>
        /// Original source.
        /// </summary>
        public string OriginalSource
        {
            get
            {
                // The engine variable may be unset; the property then yields an empty string
                // rather than null, which GetSizeInBytes turns into a size of 0.
                if (!_bootstrapperApplication.Engine.StringVariables.TryGetVariable("WixBundleOriginalSource", out string originalSource))
                {
                    return string.Empty;
                }

                return originalSource;
            }
        }

        /// <summary>
        /// Bundle MD5.
        /// </summary>
        public string MD5 => CryptoHash.GetMD5HashStringFromFile(OriginalSource);

        /// <summary>
        /// Bundle size in Bytes.
        /// </summary>
        public long SizeInBytes => GetSizeInBytes(OriginalSource);

        private static long GetSizeInBytes(string fileName)
        {
            // An empty path or a missing file gives 0, so callers get a number instead of the
            // FileNotFoundException that FileInfo.Length throws for a file that is not there.
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return 0L;
            }

            var fileInfo = new FileInfo(fileName);
            return fileInfo.Length;
        }
    }
}
