using System;
using System.Globalization;
using Foundation.Update.Runner;

namespace Suite.Service.Updates
{
  internal sealed partial class InstallationUpdateRunnerGuard
  {
    /// <summary>
    /// An update may run only over a complete installation: every component key listed must have
    /// opened.
    /// </summary>
    public Boolean GetUpdateAllowed(out String reason)
    {
      if (_registryDataContainers.Count == RegistryKeys.Length)
      {
        reason = String.Empty;
        return true;
      }

      reason = String.Format(CultureInfo.InvariantCulture, "InstallationUpdateGuard: {0} of {1} component keys of {2} are missing", RegistryKeys.Length - _registryDataContainers.Count, RegistryKeys.Length, _productInstance.ProductName);
      return false;
    }
  }

  /// <summary>
  /// Registry names of the engine components the installation writes.
  /// </summary>
  internal static class NativeStrings
  {
    public const string NativeRegistryPrefix = @"HKEY_LOCAL_MACHINE";

    public const string AuraDbCoreLogicalType = @"LocalMachine:SYSTEM\CurrentControlSet\Services\AuraDbCore";

    public const string FilesystemFilterDeviceLogicalType = @"LocalMachine:SYSTEM\CurrentControlSet\Services\AuraFsFilter";
  }
}
