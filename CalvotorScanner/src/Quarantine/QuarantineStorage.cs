/*
 * Stores the Guid-keyed quarantine item map as JSON in the file named by the locations provider,
 * with ObjectProtector streams wrapped around the file stream for both reading and writing. Load
 * and Save take the same lock, so within one instance a read never overlaps a write. Both methods
 * log and report any exception and then swallow it. Callers therefore get an empty map, or a save
 * that silently did nothing, instead of an exception.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using Calvotor.Abstractions.Quarantine;
using Calvotor.Common.Config;
using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Microsoft.Extensions.Logging;

namespace Calvotor.Scanner.Quarantine;

internal class QuarantineStorage : IQuarantineStorage
{
    private readonly ILogger _logger;
    private readonly ILocationsProvider _locationsProvider;
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// Shared lock for Load and Save, created before the argument checks so it is always set.
    /// </summary>
    private readonly object _syncObject;

    public QuarantineStorage(ILogger<QuarantineStorage> logger, ILocationsProvider locationsProvider, IFileSystem fileSystem)
    {
        _syncObject = new object();

        Check.NotNull(logger);
        Check.NotNull(locationsProvider);
        Check.NotNull(fileSystem);

        _logger = logger;
        _locationsProvider = locationsProvider;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Load items from configuration file.
    /// </summary>
    public IImmutableDictionary<Guid, QuarantineItem> Load()
    {
        lock (_syncObject)
        {
            try
            {
                var configFile = _locationsProvider.QuarantineFile;
                if (_fileSystem.File.Exists(configFile))
                {
                    // FileShare.Read lets other readers open the file at the same time but keeps
                    // writers out while it is being read.
                    using var fileStream = _fileSystem.FileStream.Create(configFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    using var stream = ObjectProtector.CreateExposingStream(fileStream);
                    var items = ObjectFormatter.ReadJson<IImmutableDictionary<Guid, QuarantineItem>>(stream);
                    // A null deserialization result falls through to the empty map, the same as a
                    // missing file.
                    if (items is not null)
                        return items;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error loading item configuration for quarantine.");
                ExceptionPolicy.ReportException(e);
            }

            // Reached when the file is missing, when deserialization returns null, or after any
            // caught exception.
            return ImmutableDictionary<Guid, QuarantineItem>.Empty;
        }
    }

    /// <summary>
    /// Save items to configuration file.
    /// </summary>
    public void Save(IImmutableDictionary<Guid, QuarantineItem> items)
    {
        lock (_syncObject)
        {
            try
            {
                var configFile = _locationsProvider.QuarantineFile;

                // FileMode.Create replaces any existing contents, so each save rewrites the whole
                // map and does not merge with what is on disk.
                using var fileStream = _fileSystem.FileStream.Create(configFile, FileMode.Create, FileAccess.Write, FileShare.Write);
                using var stream = ObjectProtector.CreateProtectingStream(fileStream);
                ObjectFormatter.WriteJson(items, stream);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error saving item configuration for quarantine.");
                ExceptionPolicy.ReportException(e);
            }
        }
    }
}
