namespace Suite.Service.ServiceProcess
{
  /// <summary>
  /// Allows to fire USB scanning view show event for the given client.
  /// </summary>
  public interface IUSBScanUIEvents
  {
    /// <summary>
    /// Shows USB scanning view.
    /// </summary>
    void ShowUSBScanUIIfClosed();
  }
}
