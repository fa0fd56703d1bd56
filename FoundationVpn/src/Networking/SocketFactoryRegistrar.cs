using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Foundation.Annotations;
using Foundation.Networking.Sockets;

namespace Foundation.Vpn.Networking
{
    /// <summary>
    /// Lets a tunnel provide the sockets that must not go through it; registration lasts until
    /// the returned object is disposed.
    /// </summary>
    public interface ISocketFactoryRegistrar
    {
        IDisposable Register(ISocketFactory socketFactory);
    }

    /// <summary>
    /// Creates sockets with the latest registered factory, or plain ones when none is registered.
    /// </summary>
    public sealed class SocketFactoryRegistrar : ISocketFactoryRegistrar, ISocketFactory
    {
        private readonly object sync = new object();
        /// <summary>
        /// Kept in order of registration; the last is current, so a later registration shadows an
        /// earlier one until it is disposed.
        /// </summary>
        private readonly List<ISocketFactory> factories = new List<ISocketFactory>();
        private readonly ISocketFactory defaultFactory = new DefaultSocketFactory();

        public IDisposable Register([NotNull] ISocketFactory socketFactory)
        {
            Check.NotNull(socketFactory, nameof(socketFactory));

            lock (sync)
            {
                // The same factory may be registered twice; each registration's Dispose removes
                // one entry.
                factories.Add(socketFactory);
            }

            return new Registration(this, socketFactory);
        }

        public Socket CreateSocket() => Current.CreateSocket();

        /// <summary>
        /// Goes to the factory current now, which may not be the one that created the socket if
        /// registrations changed in between.
        /// </summary>
        public void DestroySocket(Socket socket) => Current.DestroySocket(socket);

        private ISocketFactory Current
        {
            get
            {
                // The lock covers only the choice of factory; the socket is created outside it.
                lock (sync)
                {
                    // With nothing registered, plain sockets from DefaultSocketFactory.
                    return factories.Count > 0 ? factories[factories.Count - 1] : defaultFactory;
                }
            }
        }

        private sealed class Registration : IDisposable
        {
            private SocketFactoryRegistrar owner;
            private readonly ISocketFactory factory;

            public Registration(SocketFactoryRegistrar owner, ISocketFactory factory)
            {
                this.owner = owner;
                this.factory = factory;
            }

            public void Dispose()
            {
                // Exchange makes removal happen once, even when Dispose is called twice or from
                // two threads.
                var current = System.Threading.Interlocked.Exchange(ref owner, null);
                if (current != null)
                {
                    lock (current.sync)
                    {
                        // Removing one that is not last leaves the current factory unchanged;
                        // removing the last makes the one before it current.
                        current.factories.Remove(factory);
                    }
                }
            }
        }
    }
}
