/*
 * Declares a USB scan callback type and a service that starts and stops USB monitoring
 * asynchronously and raises USBScanReceived with scan results.
 */
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Models;
using Foundation.Common;
using System.Threading.Tasks;

namespace Calvotor.Aura.Communicator.Services
{
    public delegate void USBScanCallback(USBScanActionData data);

    public interface IUSBScanService
    {
        event System.EventHandler<ValueEventArgs<USBScanActionData>> USBScanReceived;
        Task InitialiseUSBMonitoringAsync();
        Task UninitializeUSBMonitoringAsync();
    }
}
