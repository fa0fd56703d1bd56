namespace Suite.Service.Av;

/// <summary>
/// How an on-demand scan ended.
/// </summary>
public enum ScanResult
{
    Completed,
    Canceled
}
