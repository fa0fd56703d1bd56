using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Persistence;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Diagnostics;
using Foundation.Common.Extensions;
using Foundation.Common.Primitives;
using Foundation.Update.Runner;
using NLog;

namespace Suite.Service.Av.Update;

/// <summary>
/// Guard blocking updates during system reboot.
/// </summary>
internal sealed class RebootUpdateRunnerGuard : IUpdateRunnerGuard, IDisposable
{
    private static readonly ILogger _logger = LogManager.GetCurrentClassLogger();

    //Registry paths to check
    private static readonly string[] _registryPaths = new[]
    {
        @"SYSTEM\CurrentControlSet\Control\Session Manager\PendingFileRenameOperations",
        @"SYSTEM\CurrentControlSet\Control\Session Manager\PendingFileRenameOperations2",
        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Auth\LogonCache",
        @"CCS/Control/Session Manager/PendingFileRenameOperations"
    };

    //Strings to search for in registry value data
    private static readonly string[] _drifedRegistryValues = new[]
    {
        "runonce"
    };

    /// <summary>
    /// Holds only the paths that opened at construction; a path that failed to open is never tried
    /// again for the life of this instance.
    /// </summary>
    private readonly IReadOnlyCollection<IRegistryDataContainer> _registryDataContainers;

    /// <summary>
    /// Opens every listed registry path once, read-only; open failures are logged and skipped so
    /// the service still starts.
    /// </summary>
    public RebootUpdateRunnerGuard(
        IRegistryDataContainerFactory registryDataContainerFactory)
    {
        Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
        
        // An empty result is allowed: with no containers, GetUpdateAllowed always returns true.
        var registryDataContainerBuilder = ImmutableArray.CreateBuilder<IRegistryDataContainer>();
        //build list
        foreach (var path in _registryPaths)
        {
            try
            {
                if (registryDataContainerFactory.TryOpen(path, readOnly: true, out var container))
                {
                    registryDataContainerBuilder.Add(item: container);
                }
                else
                {
                    _logger.Error(CultureInfo.InvariantCulture, $"Unable to open registry path {path}");
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex, CultureInfo.InvariantCulture, "Failed to open registry data container at path {0}", path);
            }
        }

        _registryDataContainers = registryDataContainerBuilder.ToImmutableArray();
    }

    /// <summary>
    /// Returns true if no registry drift if found at the registry paths of interresting
    /// </summary>
    public bool GetUpdateAllowed(out string reason)
    {
        try
        {
            //go through each container
            foreach (var dataContainer in _registryDataContainers)
            {
                IEnumerable<string> valueNames;
                //try get enumerate values names of the current container
                try
                {
                    // Enumeration errors are caught per container so one unreadable path does not
                    // stop the others from being checked.
                    valueNames = dataContainer.EnumerateValues();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, CultureInfo.InvariantCulture, "Failed to get value names from container container {0} ", new object[] { nameof(GetUpdateAllowed) });

                    continue; // continue to the next container
                }

                //iterate through each value underneath the current container
                foreach (var name in valueNames)
                {
                    //read the value as a string
                    if (dataContainer.TryRead(name, out string? value))
                    {
                        //check for any of the keywords in the current value string
                        foreach (var keyword in _drifedRegistryValues)
                        {
                            // Matching ignores case, so "RunOnce" and "RUNONCE" both block.
                            if (value.Contains(keyword, StringComparison.OrdinalIgnoreCase))
                            {
                                //if any keyword was found block the update
                                _logger.Info(CultureInfo.InvariantCulture, "Update guard blocking updates because of registry drift detected at path {0} because of keyword {1})", nameof(GetUpdateAllowed), keyword);
                                reason = $"RebootUpdateGuard:Registry drift detected: {keyword}";
                                // The first match wins; the reason names the keyword that matched.
                                return false;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _logger.Error(ex, CultureInfo.InvariantCulture, "Caught an exception in {0}", new[] { nameof(GetUpdateAllowed) });
            ExceptionPolicy.ReportException(ex);
        }
        
        // Reached when nothing matched, and also after a caught exception.
        reason = string.Empty;
        return true;
    }

    /// <summary>
    /// Disposes the registry containers this guard opened.
    /// </summary>
    public void Dispose()
    {
        _registryDataContainers.ToDisposable().Dispose();
    }
}
