/*
 * Exposes the USB monitor status with a StateChanged event typed by ValueChangedEventArgs, and
 * USBScanDataReceived, which hands over each USBScanActionData wrapped in ValueEventArgs.
 */
using System;
using Foundation.Common;
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Abstractions.OnUsbScan;

public interface IUSBScanManager
{
    #region Events

    event EventHandler<ValueEventArgs<USBScanActionData>> USBScanDataReceived;

    event EventHandler<ValueChangedEventArgs<USBMonitorStatus>> StateChanged;

    #endregion

    #region Properties

    USBMonitorStatus State { get; }

    #endregion
}
