namespace Suite.Service.ServiceProcess
{
  /// <summary>
  /// Service for launching clients in session of current user.
  /// </summary>
  public interface IClientLauncherService
  {
    /// <summary>
    /// Starts the client in session on the desktop of the current console session.
    /// </summary>
    /// <param name="args">Startup arguments.</param>
    void StartInUserSession(params string[] args);
  }
}
