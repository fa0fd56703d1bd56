using System;
using System.ServiceModel;

namespace Foundation.Rpc.Client
{
    /// <summary>
    /// Turns the transport's exceptions into the client's own: a fault sent by the service becomes a
    /// <see cref="ServiceFaultException"/> holding it, an unreachable endpoint a
    /// <see cref="ServiceUnavailableException"/>, any other communication failure or timeout a
    /// <see cref="ServiceCommunicationException"/>.
    /// </summary>
    public static class CommunicationExceptions
    {
        public static bool TryTranslate(Exception exception, out ServiceCommunicationException translated)
        {
            switch (exception)
            {
                case FaultException faultException:
                    translated = new ServiceFaultException(faultException.Message, faultException);
                    return true;
                case EndpointNotFoundException _:
                case ServerTooBusyException _:
                    translated = new ServiceUnavailableException(exception.Message, exception);
                    return true;
                case CommunicationException _:
                case TimeoutException _:
                case ObjectDisposedException _:
                    translated = new ServiceCommunicationException(exception.Message, exception);
                    return true;
                default:
                    translated = null!;
                    return false;
            }
        }
    }
}
