/*
 * Events raised when an API call starts and when it ends.
 */
using System;
namespace Calvotor.Aura.Communicator.Communication
{
    public interface ICommunicationServiceEvents
    {
        event EventHandler<ApiCallStartEventArgs> ApiCallStart;
        event EventHandler<ApiCallEndEventArgs> ApiCallEnd;
    }
}
