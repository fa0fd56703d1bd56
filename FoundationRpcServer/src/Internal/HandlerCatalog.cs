/*
 * Keeps the query and command handlers the RPC server knows about, as a set of handler groups per
 * kind that can be added and withdrawn while running. The constructor seeds each set with one
 * group that has no removal token, so that group stays for the catalog's whole lifetime. Register
 * adds a group and returns a disposable that removes the same group, and the properties flatten
 * every current group into one list. Each kind has its own lock, so query and command changes
 * never wait on each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;

namespace Foundation.Rpc.Server.Internal
{
    internal sealed class HandlerCatalog : ICommandHandlerCatalog, IQueryHandlerCatalog
    {
        /// <summary>
        /// Holds whole groups rather than single handlers, so one dispose withdraws exactly the
        /// group its Register call added.
        /// </summary>
        private readonly HashSet<IReadOnlyCollection<IQueryHandler>> _queryHandlers;

        private readonly HashSet<IReadOnlyCollection<ICommandHandler>> _commandHandlers;

        private readonly object _queryHandlersLock;

        private readonly object _commandHandlersLock;

        public HandlerCatalog(IEnumerable<IQueryHandler> queryHandlers, IEnumerable<ICommandHandler> commandHandlers)
        {
            Check.NotNull(queryHandlers);
            Check.NotNull(commandHandlers);
            _queryHandlers = new HashSet<IReadOnlyCollection<IQueryHandler>>
            {
                queryHandlers.ToReadOnlyCollection()
            };
            _commandHandlers = new HashSet<IReadOnlyCollection<ICommandHandler>>
            {
                commandHandlers.ToReadOnlyCollection()
            };
            _queryHandlersLock = new object();
            _commandHandlersLock = new object();
        }

        public IReadOnlyCollection<ICommandHandler> CommandHandlers
        {
            get
            {
                lock (_commandHandlersLock)
                {
                    // ToArray runs inside the lock and returns a copy, so a later Register or
                    // dispose does not change a list a caller already holds.
                    return _commandHandlers.SelectMany(handlers => handlers).ToArray();
                }
            }
        }

        public IReadOnlyCollection<IQueryHandler> QueryHandlers
        {
            get
            {
                lock (_queryHandlersLock)
                {
                    return _queryHandlers.SelectMany(handlers => handlers).ToArray();
                }
            }
        }

        public IDisposable Register(IReadOnlyCollection<IQueryHandler> handlers)
        {
            lock (_queryHandlersLock)
            {
                // A group equal to one already in the set is not added again, and disposing either
                // returned token then removes the shared entry.
                _queryHandlers.Add(handlers);
            }

            return Disposable.Create(() =>
            {
                lock (_queryHandlersLock)
                {
                    // Removing a group that is already gone does nothing, so disposing twice is
                    // harmless.
                    _queryHandlers.Remove(handlers);
                }
            });
        }

        public IDisposable Register(IReadOnlyCollection<ICommandHandler> handlers)
        {
            lock (_commandHandlersLock)
            {
                _commandHandlers.Add(handlers);
            }

            return Disposable.Create(() =>
            {
                lock (_commandHandlersLock)
                {
                    _commandHandlers.Remove(handlers);
                }
            });
        }
    }
}
