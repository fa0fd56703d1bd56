namespace Foundation.Rpc
{
    /// <summary>
    /// A channel to the service, as a channel factory hands it out.
    /// </summary>
    public interface IChannel
    {
    }
}
