using System.ServiceModel;

namespace Foundation.Rpc
{
    /// <summary>
    /// The callback contract of <see cref="ICommandQueryChannel"/>: how the service pushes a
    /// <see cref="Callback"/> to a subscribed client. One-way, so a push never waits on the client.
    /// </summary>
    [ServiceContract]
    public interface ICallbackChannel
    {
        [OperationContract(IsOneWay = true)]
        void SendCallback(Callback callback);
    }
}
