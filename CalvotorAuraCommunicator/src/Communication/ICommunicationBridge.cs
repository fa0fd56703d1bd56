/*
 * Opens and closes a communication channel, with events signalling each change.
 */
using System;

namespace Calvotor.Aura.Communicator.Communication
{
    public interface ICommunicationBridge
    {
        event EventHandler CommunicationOpened;
        event EventHandler CommunicationClosed;
        void Open();
        void Close();
    }
}
