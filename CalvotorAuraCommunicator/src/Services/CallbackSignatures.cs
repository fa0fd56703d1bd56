/*
 * Callback type that receives a RealtimeNotification and returns an int.
 */
using Calvotor.Aura.Communicator.Communication.Models;

namespace Calvotor.Aura.Communicator.Services
{
    public delegate int ScanCallbackHandler(RealtimeNotification notification);
}
