/*
 * Points the base binary gatherer at the application's installation directory, taken from the path
 * catalog, and names its result file BinaryInfo.txt.
 */
using System.IO.Abstractions;

using Foundation.Annotations;
using Foundation.Common.Primitives;

using Foundation.Sdk;

namespace Foundation.Diagnostics.Gatherers
{
    internal sealed class AppBinaryGatherer : FileBinaryGathererBase
    {
        private readonly IPathCatalog _pathCatalog;

        public AppBinaryGatherer(IPathCatalog pathCatalog, IFileSystem fileSystem) : base(fileSystem)
        {
            _pathCatalog = Check.NotNull(pathCatalog, nameof(pathCatalog));
        }

        protected override string DiagnosticsResultFileName => "BinaryInfo.txt";

        /// <summary>
        /// Built again on each access from the catalog's current path.
        /// </summary>
        protected override IDirectoryInfo Directory
            => FileSystem.DirectoryInfo.FromDirectoryName(_pathCatalog.ApplicationInstallationPath);
    }
}
