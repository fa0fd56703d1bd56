/*
 * Opens a registry data container for each of two fixed keys at construction and keeps the ones
 * that open, disposing them together on Dispose. A key that fails to open, whether TryOpen returns
 * false or throws, is logged with the native registry prefix and the key, and construction
 * continues. So the guard may end up holding fewer containers than keys, or none. The static
 * constructor sets the logger and the key list before any instance is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using Foundation;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Data.Persistence.Registry;
using Foundation.Common.Text;
using Foundation.Sdk;
using Foundation.Update.Runner;
using NLog;

namespace Suite.Service.Updates
{
  internal sealed partial class InstallationUpdateRunnerGuard : IUpdateRunnerGuard, IDisposable
  {
    private static readonly ILogger Logger;
    private static readonly String[] RegistryKeys;
    private readonly IProductInstance _productInstance;
    private readonly IReadOnlyCollection<IRegistryDataContainer> _registryDataContainers;

    public InstallationUpdateRunnerGuard(IRegistryDataContainerFactory registryDataContainerFactory, IProductInstance productInstance)
    {
      Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));
      _productInstance = Check.NotNull(productInstance, nameof(productInstance));

      // Only the containers that opened are collected here, so later code sees no placeholder for
      // a failed key.
      List<IRegistryDataContainer> source = new List<IRegistryDataContainer>();
      IRegistryDataContainer value;
      foreach (String registryKey in RegistryKeys)
      {
        try
        {
          if (registryDataContainerFactory.TryOpen(registryKey, true, out value))
            source.Add(item: value);
          else
            Logger.Error(formatProvider: CultureInfo.InvariantCulture, message: "{0}\\{1}", argument1: NativeStrings.NativeRegistryPrefix, argument2: registryKey);
        }
        catch (Exception ex)
        {
          // The exception is logged and not rethrown, so one failing key never stops the next key
          // from being tried or the guard from being built.
          Logger.Error(exception: ex, formatProvider: CultureInfo.InvariantCulture, message: "{0}\\{1}", args: new Object[] { NativeStrings.NativeRegistryPrefix, registryKey });
        }
      }
      // The list is copied into an immutable array, so the set of containers is fixed once the
      // constructor returns.
      _registryDataContainers = ImmutableArray.ToImmutableArray<IRegistryDataContainer>(items: source);
    }

    /// <summary>
    /// Every container that opened is disposed together here.
    /// </summary>
    public void Dispose() => _registryDataContainers.ToDisposable().Dispose();

    static InstallationUpdateRunnerGuard()
    {
      Logger = LogManager.GetCurrentClassLogger();
      RegistryKeys = new String[2]
      {
        NativeStrings.AuraDbCoreLogicalType,
        NativeStrings.FilesystemFilterDeviceLogicalType
      };
    }
  }
}
