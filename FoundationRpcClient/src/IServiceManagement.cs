namespace Foundation.Rpc.Client
{
    /// <summary>
    /// The client's way to the service: a command/query channel that stays usable across
    /// connections; each call goes over the channel established at that moment.
    /// </summary>
    public interface IServiceManagement : ICommandQueryChannel
    {
    }
}
