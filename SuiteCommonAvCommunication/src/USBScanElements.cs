/*
 * Immutable serializable record pairing a USB scan action status with the drive it targets. The
 * drive string is stored without a null check.
 */
using System;

namespace Suite.Common.Av.Communication
{
    [Serializable]
    public sealed record USBScanElements
    {
        private readonly USBScanActionStatus _usbAction;
        private readonly string _drive;

        public USBScanActionStatus USBAction { get => _usbAction; }
        public string Drive { get => _drive; }

        public USBScanElements(USBScanActionStatus usbAction, string drive)
        {
            _usbAction = usbAction;
           _drive = drive;
        }

        /// <summary>
        /// Replaces the record's generated ToString with the form "USBAction: status, Drive:
        /// drive". A null drive prints as an empty string.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(USBAction)}: {USBAction}, {nameof(Drive)}: {Drive}";
        }
    }
}
