namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Receives the messages other processes of this program send through an <see cref="IIpcClient"/>.
    /// </summary>
    public interface IIpcServer
    {
        /// <summary>
        /// Starts receiving; disposing the result stops it.
        /// </summary>
        IIpcServerInstance Start(IpcServerConfiguration configuration);
    }
}
