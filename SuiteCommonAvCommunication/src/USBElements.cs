/*
 * Serializable record for a USB drive and its serial number, both required at construction, plus a
 * settable selection flag.
 */
using System;

namespace Suite.Common.Av.Communication
{
    [Serializable]
    public record USBElements
    {
        private readonly string _usbDrive;
        private readonly string _usbSerialNumber;
        /// <summary>
        /// The only mutable field. Record equality compares it too, so toggling it changes whether
        /// two instances are equal.
        /// </summary>
        private bool _isSelected;

        public string USBDrive { get => _usbDrive; }

        public string USBSerialNumber { get => _usbSerialNumber; }

        public bool IsSelected { get => _isSelected; set => _isSelected = value; }

        public USBElements(string usbDrive, string usbSerialNumber)
        {
             // Null throws ArgumentNullException naming the parameter, but empty strings are
             // accepted.
             _usbDrive = usbDrive ?? throw new ArgumentNullException(nameof(usbDrive));
            _usbSerialNumber = usbSerialNumber ?? throw new ArgumentNullException(nameof(usbSerialNumber));
        }
    }
}
