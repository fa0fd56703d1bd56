using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Linq;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Common.Serialization;
using Microsoft.Extensions.Logging;

namespace Calvotor.PackageManager
{
    /// <summary>
    /// Keeps the installed package versions in the package list file of the installation, a JSON
    /// object of package names and versions; a missing or unreadable file means nothing is
    /// installed.
    /// </summary>
    internal sealed class InstalledPackagesListProvider : IInstalledPackagesProvider
    {
        private readonly ILogger _logger;
        private readonly IFileSystem _fileSystem;
        private readonly string _packageListFile;
        private readonly object _lock = new object();
        private readonly Dictionary<string, Version> _versions;

        public InstalledPackagesListProvider(ILogger<InstalledPackagesListProvider> logger, ILocationsProvider locationsProvider, IFileSystem fileSystem)
        {
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(locationsProvider, nameof(locationsProvider));
            Check.NotNull(fileSystem, nameof(fileSystem));

            _logger = logger;
            _fileSystem = fileSystem;
            _packageListFile = locationsProvider.PackageListFile;
            // The file is read only here. Later outside changes are not seen, and every set
            // rewrites the file from this cache.
            _versions = Read();
        }

        public bool TryGetInstalledPackageVersion(string package, [MaybeNullWhen(false)] out Version version)
        {
            Check.NotEmpty(package, nameof(package));

            // The lock keeps reads consistent with a concurrent SetInstalledPackageVersion, which
            // writes the file inside the same lock.
            lock (_lock)
            {
                return _versions.TryGetValue(package, out version);
            }
        }

        public void SetInstalledPackageVersion(string package, Version version)
        {
            Check.NotEmpty(package, nameof(package));
            Check.NotNull(version, nameof(version));

            lock (_lock)
            {
                // The cache is updated first and a failed write is only logged, so the cache can
                // hold a version the file lacks.
                _versions[package] = version;
                Write();
            }
        }

        public IDictionary<string, Version> GetInstalledPackages()
        {
            lock (_lock)
            {
                // This is a copy with the same case-insensitive comparer, so callers may change it
                // and still look up names in any case.
                return new Dictionary<string, Version>(_versions, StringComparer.OrdinalIgnoreCase);
            }
        }

        private Dictionary<string, Version> Read()
        {
            // Case-insensitive like Package.MatchName, so "Engine" and "engine" are one entry.
            var versions = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);
            try
            {
                if (_fileSystem.File.Exists(_packageListFile))
                {
                    var stored = ObjectFormatter.FromJson<Dictionary<string, string>>(_fileSystem.File.ReadAllText(_packageListFile));
                    // A file holding JSON null is treated as an empty list.
                    foreach (var pair in stored ?? new Dictionary<string, string>())
                    {
                        // An entry whose version does not parse, such as "1.x", is dropped without
                        // failing the rest of the file.
                        if (Version.TryParse(pair.Value, out var version))
                        {
                            versions[pair.Key] = version;
                        }
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is Newtonsoft.Json.JsonException)
            {
                // Only file-access and JSON errors are caught; any other exception leaves the
                // constructor.
                _logger.LogError(e, "Failed to read the package list {Path}", _packageListFile);
            }

            _logger.LogInformation("Installed packages: {Packages}", string.Join(", ", versions.Select(p => $"{p.Key} v{p.Value}")));
            return versions;
        }

        private void Write()
        {
            try
            {
                // GetDirectoryName gives null or empty for a bare file name or a root, where there
                // is nothing to create.
                var directory = _fileSystem.Path.GetDirectoryName(_packageListFile);
                if (!string.IsNullOrEmpty(directory))
                {
                    _fileSystem.Directory.CreateDirectory(directory);
                }

                // Versions are stored as strings, e.g. "2.1.0", the form Read parses back with
                // Version.TryParse.
                _fileSystem.File.WriteAllText(_packageListFile, ObjectFormatter.FormatToJson(_versions.ToDictionary(p => p.Key, p => p.Value.ToString())));
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException)
            {
                _logger.LogError(e, "Failed to write the package list {Path}", _packageListFile);
            }
        }
    }
}
