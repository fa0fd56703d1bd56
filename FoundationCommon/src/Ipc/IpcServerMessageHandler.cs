using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Ipc
{
    /// <summary>
    /// Reads one message from its bytes and handles it.
    /// </summary>
    public abstract class IpcServerMessageHandler
    {
        internal abstract Task HandleAsync(Stream message);

        internal static void Write<T>(Stream stream, T message)
        {
            new DataContractJsonSerializer(typeof(T)).WriteObject(stream, message);
        }
    }

    /// <summary>
    /// Handles messages of type <typeparamref name="T"/>, sent as JSON data contracts.
    /// </summary>
    public sealed class IpcServerMessageHandler<T> : IpcServerMessageHandler
    {
        private readonly Func<T, Task> _handler;

        public IpcServerMessageHandler(Func<T, Task> handler)
        {
            _handler = Check.NotNull(handler, nameof(handler));
        }

        internal override Task HandleAsync(Stream message)
        {
            var value = (T)new DataContractJsonSerializer(typeof(T)).ReadObject(message);
            return _handler(value);
        }
    }
}
