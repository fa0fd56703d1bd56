namespace Suite.Service.Settings
{
  /// <summary>
  /// Provides access to application update settings.
  /// </summary>
  internal interface IApplicationUpdateSettings
  {
    /// <summary>
    /// Gets or sets a value indicating whether automatic updates are enabled.
    /// </summary>
    bool AutoUpdateEnabled { get; set; }
  }
}
