using Suite.Common;

namespace Suite.Service.Settings
{
  /// <summary>
  /// Provides access to client settings.
  /// </summary>
  public interface IClientSettingsService
  {
    /// <summary>
    /// Gets client settings for specific client.
    /// </summary>
    /// <param name="clientIdentity">Client identity.</param>
    /// <returns>Client settings for the specific client.</returns>
    IClientSettings GetSettings(ClientIdentity clientIdentity);
  }
}
