using Foundation.Annotations;

namespace Foundation.Common.Ipc
{
    public sealed class IpcServerConfiguration
    {
        /// <param name="serverId">The id clients send to; null for the default server.</param>
        /// <param name="messageHandler">Handles each message received.</param>
        /// <param name="maxConnections">Clients served at once.</param>
        public IpcServerConfiguration(string? serverId, IpcServerMessageHandler messageHandler, int maxConnections)
        {
            ServerId = serverId;
            MessageHandler = Check.NotNull(messageHandler, nameof(messageHandler));
            MaxConnections = maxConnections;
        }

        public string? ServerId { get; }

        public IpcServerMessageHandler MessageHandler { get; }

        public int MaxConnections { get; }
    }
}
