namespace Suite.Service.Settings
{
  /// <summary>
  /// Indicates first run conditions.
  /// </summary>
  public interface IFirstRunStateService
  {
    /// <summary>
    /// Indicates that return value of <see cref="IsFirstRunAfterUpdate"/> property will return
    /// <c>true</c> at least once.
    /// </summary>
    bool IsFirstRunAfterInstall { get; }

    /// <summary>
    /// Indicates the first run after update condition.
    /// </summary>
    /// <remarks>
    /// Its value returns <c>true</c> only during the first config reading after the update is applied.
    /// All consecutive calls to this property return <c>false</c>.
    /// </remarks>
    bool IsFirstRunAfterUpdate { get; }

    /// <summary>
    /// Indicates the first run after modify condition.
    /// </summary>
    /// <remarks>
    /// Its value returns <c>true</c> only during the first config reading after the os reboot and maintenance modify.
    /// All consecutive calls to this property return <c>false</c>.
    /// </remarks>
    bool IsFirstRunAfterModify { get; }
  }
}
