#region Using Directives

using System.IO;
using System.Reflection;
using Foundation.Annotations;
using Foundation.Sdk;

#endregion

namespace Suite.Common
{
    /// <summary>
    ///     Provides product-specific system paths. Some of them depend on the installation method
    ///     (machine-wide, user, etc.).
    /// </summary>
    public sealed class SuitePathCatalog : IPathCatalog
    {
        #region Fields

        private readonly string _applicationCommonDataPath;
        private readonly string _applicationLocalDataPath;
        private readonly string _writeRootCommonDataPath;
        private readonly string _applicationInstallationPath;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SuitePathCatalog" /> class.
        /// </summary>
        /// <param name="product">The product.</param>
        public SuitePathCatalog(IStaticProductInfo product)
        {
            // Fails before any path is built, so a catalog never holds paths derived from a
            // missing product.
            Check.NotNull(product, nameof(product));

            // Keyed on PrimaryCanonicalName, a constant, so the folder stays fixed for every
            // process and user on the machine.
            _applicationCommonDataPath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),

                // do not use brand as it might change dynamically
                product.PrimaryCanonicalName);

            // Derived from the common data path, so it must be assigned after it. Example:
            // CommonApplicationData "C:\ProgramData" gives "C:\ProgramData\Suite\Write".
            _writeRootCommonDataPath = Path.Combine(ApplicationCommonDataPath, "Write");

            // Taken from the assembly holding this class, not the entry assembly, so a host
            // process started from another folder still gets this library's folder.
            _applicationInstallationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Per-user counterpart of the common path, under the same canonical name, for example
            // "C:\Users\x\AppData\Local\Suite".
            _applicationLocalDataPath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData),
                product.PrimaryCanonicalName);
        }

        #endregion

        #region Implementation of IPathCatalog

        /// <summary>
        ///     Gets the application common data path.
        /// </summary>
        /// <value>The application common data path.</value>
        public string ApplicationCommonDataPath => _applicationCommonDataPath;

        /// <summary>
        ///     Gets the application local data path.
        /// </summary>
        /// <value>The application local data path.</value>
        public string ApplicationLocalDataPath => _applicationLocalDataPath;

        /// <summary>
        ///     The root path for data that should be written.
        /// </summary>
        public string WriteRootCommonDataPath => _writeRootCommonDataPath;

        /// <summary>
        ///     Gets the product component installation path.
        /// </summary>
        /// <value>The product installation path.</value>
        public string ApplicationInstallationPath => _applicationInstallationPath;

        #endregion
    }
}
