using System;

namespace Suite.Service.ServiceProcess
{
  /// <summary>
  /// Service events interface.
  /// </summary>
  public interface IServiceEvents
  {
    /// <summary>
    /// Logon termination event.
    /// </summary>
    event EventHandler Logon;

    /// <summary>
    /// Logoff termination event.
    /// </summary>
    event EventHandler Logoff;
  }
}
