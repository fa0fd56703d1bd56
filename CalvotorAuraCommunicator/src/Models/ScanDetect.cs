using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Communicator.Models;

/// <summary>
/// Represents the details of a scan detection event.
/// </summary>
/// <remarks>
/// This record encapsulates information about a file that has been scanned and potentially identified as malicious.
/// It includes details such as the file path, malware name, detection status, and various attributes that provide context about the detection event.
/// </remarks>
public record ScanDetect
(
    string FilePath,
    string MalwareName,
    bool IsMalware,
    bool IsOnlineScanRequired,
    ScanDetectionSource DetectionSource,
    string MD5Hash,
    string PEHash,
    bool IsDetectionUnsafe,
    bool IsScopeCancellable,
    ScanFileType FileType,
    string UnpackerType
);
