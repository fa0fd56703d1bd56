/*
 * Immutable serializable record pairing a drive letter with its volume label. Both values are set
 * once, through the constructor or init accessors.
 */
using System;

namespace Suite.Common.Av.Communication
{
    [Serializable]
    public sealed record DriveInfo
    {
        public string DriveLetter { get; init; }
        public string VolumeLabel { get; init; }

        public DriveInfo(string DriveLetter, string VolumeLabel)
        {
            this.DriveLetter = DriveLetter;
            this.VolumeLabel = VolumeLabel;
        }

        /// <summary>
        /// Enables positional unpacking such as var (letter, label) = info, in constructor order.
        /// </summary>
        public void Deconstruct(out string DriveLetter, out string VolumeLabel)
        {
            DriveLetter = this.DriveLetter;
            VolumeLabel = this.VolumeLabel;
        }
    }
}
