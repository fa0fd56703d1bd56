using System;

namespace Suite.Service.Settings
{
  /// <summary>
  /// Provides access to client settings.
  /// </summary>
  public interface IClientSettings : IDisposable
  {
    /// <summary>Run Wave on login setting value.</summary>
    bool RunOnWindowsLaunch { get; set; }
  }
}
