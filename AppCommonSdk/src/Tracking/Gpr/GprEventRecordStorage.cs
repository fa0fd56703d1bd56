using Foundation.Annotations;
using Foundation.ServiceDiscovery.Configuration;
using Foundation.Tracking.Abstraction;
using Foundation.Tracking.Gpr;
using Foundation.Tracking.Gpr.Abstraction;
using Microsoft.Extensions.Logging;

namespace App.Common.Sdk.Tracking.Gpr
{
    /// <summary>
    /// Storage whose file location comes entirely from the injected path provider; reading and
    /// writing the events is left to the base class.
    /// </summary>
    internal sealed class GprEventRecordStorage : EventRecordStorageBase, IGprEventRecordStorage
    {
        #region Fields
        private readonly IGprEventRecordStoragePathProvider _pathProvider;
        #endregion


        #region Constructors
        /// <summary>
        /// Initializes new instance of <see cref="GprEventRecordStorage"/>.
        /// </summary>
        /// <param name="logger">The logger for logging all events and errors that can happen.</param>
        /// <param name="fileSystem">The file system for Input-Output operations.</param>
        /// <param name="pathProvider">The path provider which knows where is a GPR tracking data storage.</param>
        /// <exception cref="ArgumentNullException">At least one parameter is <c>null</c>.</exception>
        public GprEventRecordStorage(ILogger<GprEventRecordStorage> logger, System.IO.Abstractions.IFileSystem fileSystem, IGprEventRecordStoragePathProvider pathProvider) : base(logger, fileSystem)
        {
            // The base constructor has already checked the logger and file system, so only the
            // path provider is checked here.
            Check.NotNull(pathProvider, nameof(pathProvider));

            _pathProvider = pathProvider;
        }
        #endregion


        #region EventRecordStorageBase members
        /// <summary>
        /// Gets value that represents path, where the storage serialize and deserialize data.
        /// </summary>
        protected override string FilePath => _pathProvider.FilePath;
        #endregion
    }
}
