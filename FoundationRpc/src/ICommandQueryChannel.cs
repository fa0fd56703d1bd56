using System.ServiceModel;
using System.Threading.Tasks;

namespace Foundation.Rpc
{
    /// <summary>
    /// The service contract between client and service: queries, commands, and the subscription
    /// that lets the service push callbacks through <see cref="ICallbackChannel"/>.
    /// </summary>
    /// <remarks>
    /// A failing handler comes back as <c>FaultException&lt;GenericOperationFault&gt;</c>. The fault
    /// travels under the action of the operation's reply, so a duplex client that sorts incoming
    /// messages by action (Mono's does) hands it to the waiting call.
    /// </remarks>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICallbackChannel))]
    public interface ICommandQueryChannel : IChannel
    {

        /// <summary>
        /// Registers the calling client's callback channel, so it receives callbacks.
        /// </summary>
        [OperationContract]
        void SubscribeToEvents();

        /// <summary>
        /// Removes the calling client's callback channel.
        /// </summary>
        [OperationContract]
        void UnsubscribeFromEvents();

        [OperationContract]
        [FaultContract(typeof(GenericOperationFault), Action = "http://tempuri.org/ICommandQueryChannel/SendQueryResponse")]
        Response SendQuery(Query query);

        [OperationContract]
        [FaultContract(typeof(GenericOperationFault), Action = "http://tempuri.org/ICommandQueryChannel/SendQueryResponse")]
        Task<Response> SendQueryAsync(Query query);

        [OperationContract]
        [FaultContract(typeof(GenericOperationFault), Action = "http://tempuri.org/ICommandQueryChannel/ExecuteResponse")]
        void Execute(Command command);

        [OperationContract]
        [FaultContract(typeof(GenericOperationFault), Action = "http://tempuri.org/ICommandQueryChannel/ExecuteResponse")]
        Task ExecuteAsync(Command command);
    }
}
