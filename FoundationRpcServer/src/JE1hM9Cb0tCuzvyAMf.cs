#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Foundation.Common;

namespace Foundation.Rpc.Server
{
    /// <summary>
    /// Flags enum: values are bit positions so options can be combined with bitwise OR; None must
    /// stay zero so an empty combination tests as no options set.
    /// </summary>
    [Flags]
    public enum CallbackRegistrationOptions
    {
        None = 0,
        Heavy = 1 << 0,
        /// <summary>
        /// The registration answers requests for the current state with the callback it last sent.
        /// </summary>
        RetainLast = 1 << 1,
        /// <summary>
        /// Like <see cref="RetainLast"/>: the last sent callback stays the state later subscribers get.
        /// </summary>
        Persistent = 1 << 2,
        /// <summary>
        /// The callback type may be registered again while registered; the newest registration
        /// answers requests for the current state, and each one sends on its own.
        /// </summary>
        MultiRegistrationMultiSend = 1 << 3
    }

    internal interface ICallbackCatalog
    {
        event EventHandler<ValueEventArgs<Type>> CallbackRegistered;
        /// <summary>
        /// When this returns true the out resolver is guaranteed non-null, so callers may invoke it
        /// without a null check.
        /// </summary>
        bool TryGetCallbackResolver(Type type, [NotNullWhen(true)] out Func<Callback>? resolver);
    }

    public interface ICallbackRegistrar
    {
        ICallbackRegistration Register<T>(Func<T> resolver) where T : Callback;

        ICallbackRegistration Register<T>(Func<T> resolver, CallbackRegistrationOptions options) where T : Callback;
    }

    public interface ICallbackRegistration : IDisposable
    {
        void Send();
    }

    public interface ICallbackTargetChannel
    {
        void SendCallback(ICallerIdentity callerIdentity, Callback callback);
    }

    /// <summary>
    /// Identities are compared through IEquatable, so the same caller can be recognised across
    /// separate calls.
    /// </summary>
    public interface ICallerIdentity : IEquatable<ICallerIdentity>
    {
        string Id { get; }
    }

    internal interface ICallerIdentityRoleService
    {
        bool IsAdmin(ICallerIdentity identity);
    }

    /// <summary>
    /// Contravariant in T, so a handler able to check a base type can serve where a derived type is
    /// expected.
    /// </summary>
    public interface ICanHandle<in T> where T : class
    {
        bool CanHandle(T item);
    }

    public interface ICommandHandler : ICanHandle<Command>
    {
        Task HandleAsync(Command command, ICallerIdentity callerIdentity);
    }

    public interface ICommandHandlerCatalog
    {
        IReadOnlyCollection<ICommandHandler> CommandHandlers { get; }
        /// <summary>
        /// Disposing the returned object ends this registration.
        /// </summary>
        IDisposable Register(IReadOnlyCollection<ICommandHandler> handlers);
    }

    public interface IQueryHandler : ICanHandle<Query>
    {
        Task<Response> HandleAsync(Query query, ICallerIdentity callerIdentity);
    }

    public interface IQueryHandlerCatalog
    {
        IReadOnlyCollection<IQueryHandler> QueryHandlers { get; }
        IDisposable Register(IReadOnlyCollection<IQueryHandler> handlers);
    }

    public interface IServiceClientCommunicationInfo
    {
        event EventHandler<ValueEventArgs<bool>> ClientConnectionChanged;
    }
}

namespace Foundation.Rpc.Server
{
    public interface IServiceHostFactory
    {
        Task<IWcfServiceHost> CreateAsync();
    }
}
