/*
 * Holds the outcome of scanning one file: the result code, the file's info and the malware entries
 * found. IsMalware is derived from whether any entry exists, and ToString gives a one-line text
 * form of all three.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calvotor.Abstractions;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner;

internal sealed class FileScanResult
{
    /// <summary>
    /// Shared empty array, so results with no detections reuse one instance instead of each
    /// allocating their own.
    /// </summary>
    private static readonly AvMalwareInfo[] s_NoMalwares = System.Array.Empty<AvMalwareInfo>();

    private readonly ScanFileResult _scanResult;
    private readonly AvFileInfo _fileInfo;
    private readonly IReadOnlyCollection<AvMalwareInfo> _malwares;

    public FileScanResult(ScanFileResult scanResult, AvFileInfo fileInfo, IReadOnlyCollection<AvMalwareInfo> malwares)
    {
        _scanResult = scanResult;
        _fileInfo = fileInfo;
        // A non-empty collection is copied with ToArray, so later changes to the caller's
        // collection do not show up here.
        _malwares = malwares.Count == 0 ? s_NoMalwares : malwares.ToArray();
    }

    public ScanFileResult ScanResult => _scanResult;

    public AvFileInfo FileInfo => _fileInfo;

    public IReadOnlyCollection<AvMalwareInfo> Malwares => _malwares;

    /// <summary>
    /// True as soon as one malware entry exists. For example, a result with two entries reports
    /// true.
    /// </summary>
    public bool IsMalware => Malwares.Count > 0;

    public override string ToString()
    {
        var result = new StringBuilder();

        result.Append(nameof(FileScanResult));
        result.Append("{");

        if (Append(result))
        {
            result.Append(' ');
        }

        result.Append('}');

        return result.ToString();
    }

    private bool Append(StringBuilder result)
    {
        result.Append(string.Format("{0} = {1}, ", nameof(ScanResult), ScanResult));
        result.Append(string.Format("{0} = {1}, ", nameof(FileInfo), FileInfo));
        // Each entry is rendered through its own ToString. An empty list yields "Malwares = , ".
        result.Append(nameof(Malwares) + " = " + string.Join(", ", Malwares) + ", ");

        return true;
    }
}
