namespace Calvotor.Aura.Communicator.Models;

/// <summary>
/// Represents the result of an update download operation, including the status and any relevant message.
/// </summary>
/// <remarks>
/// This record encapsulates the outcome of an update download, providing a status indicator and an optional message to convey additional information about the download process.
/// </remarks>
public record UpdateDownloadCompleted(UpdateDownloadStatus Status, string Message);
