/*
 * Holds one threat detection as read-only event data and maps it onto the communicator's
 * AvMalwareInfo model. The constructor fixes every value. ToString renders all ten properties as
 * bracketed name: value pairs. The extension method copies only the path, name, source, unpacker
 * and MD5 hash into the model.
 */
using System;
using Calvotor.Abstractions;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Scanner
{
    internal class ThreatDetectedEventArgs : EventArgs
    {
        /// <summary>
        /// No argument is checked, so null strings are stored as given.
        /// </summary>
        public ThreatDetectedEventArgs(string filePath, string malwareName, string detectionSource, string unpackerType, string md5Hash, string peHash, bool isOnlineScanRequired, bool isDetectionUnsafe, bool isScopeCancellable, ScanFileType fileType)
        {
            FilePath = filePath;
            MalwareName = malwareName;
            DetectionSource = detectionSource;
            UnpackerType = unpackerType;
            MD5Hash = md5Hash;
            PEHash = peHash;
            IsOnlineScanRequired = isOnlineScanRequired;
            IsDetectionUnsafe = isDetectionUnsafe;
            IsScopeCancellable = isScopeCancellable;
            FileType = fileType;
        }

        public string FilePath { get; }
        public string MalwareName { get; }
        public string DetectionSource { get; }
        public string UnpackerType { get; }
        public string MD5Hash { get; }
        public string PEHash { get; }
        public bool IsOnlineScanRequired { get; }
        public bool IsDetectionUnsafe { get; }
        public bool IsScopeCancellable { get; }
        public ScanFileType FileType { get; }

        public override string ToString()
        {
            return $"[{nameof(FilePath)}: {FilePath}, {nameof(MalwareName)}: {MalwareName}, {nameof(DetectionSource)}: {DetectionSource}, {nameof(UnpackerType)}: {UnpackerType}, {nameof(MD5Hash)}: {MD5Hash}, {nameof(PEHash)}: {PEHash}, {nameof(IsOnlineScanRequired)}: {IsOnlineScanRequired}, {nameof(IsDetectionUnsafe)}: {IsDetectionUnsafe}, {nameof(IsScopeCancellable)}: {IsScopeCancellable}, {nameof(FileType)}: {FileType}]";
        }
    }

    internal static class ThreatDetectedEventArgsExtensions
    {
        public static AvMalwareInfo ToMalwareInfo(this ThreatDetectedEventArgs args, bool isRansomware)
        {
            // The third argument is always empty, and the fourth is "R" when isRansomware is true
            // and empty otherwise; both trailing flags are passed as true. MD5Hash becomes Hash
            // and DetectionSource becomes ScannerType, while PEHash, the three flags and FileType
            // are not copied.
            return new AvMalwareInfo(args.FilePath, args.MalwareName, string.Empty, isRansomware ? 'R'.ToString() : string.Empty, true, true)
            {
                Hash = args.MD5Hash,
                ScannerType = args.DetectionSource,
                UnpackerType = args.UnpackerType
            };
        }
    }
}
