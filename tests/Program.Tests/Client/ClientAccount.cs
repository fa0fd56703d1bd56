using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Rpc.Client.Communication;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Tracking;
using Microsoft.Extensions.Logging.Abstractions;
using Program.Tests.Service;
using Suite.Client.Account;
using Suite.Client.Communication;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Common.Account;

namespace Program.Tests.Client
{
    /// <summary>
    /// The client's account services as its account component joins them, talking to the running
    /// service through the client's RPC classes.
    /// </summary>
    internal sealed class ClientAccount : IDisposable
    {
        public ClientAccount(ServiceFixture service)
        {
            var initialization = new InitializationRoutines();
            Invalidated = new CommunicationInvalidatedActions(service.Client.GetInstance<ICommandQueryHandlerComponentAvailability>());
            Auth = new AuthControlService(NullLogger<AuthControlService>.Instance, service.Service, initialization,
                new PluginInitializationRoutines(), Invalidated, new ChannelInvalidationRoutines(), service.Callbacks);
            Auth.Initialize();
            // The client's first auth state is the service's, asked for at start, as the shell
            // waits for it before it shows a page.
            initialization.WaitForInitializationAsync().GetAwaiter().GetResult();
        }

        public CommunicationInvalidatedActions Invalidated { get; }

        public AuthControlService Auth { get; }

        public Task<AuthState> NextAuthStateAsync(Func<AuthState, bool> condition, TimeSpan timeout)
        {
            var changed = new TaskCompletionSource<AuthState>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<ValueEventArgs<AuthStateChangedData>> handler = null!;
            handler = (_, e) =>
            {
                if (condition(e.Value.AuthState))
                {
                    Auth.AuthStateChanged -= handler;
                    changed.TrySetResult(e.Value.AuthState);
                }
            };
            Auth.AuthStateChanged += handler;

            return Task.WhenAny(changed.Task, Task.Delay(timeout)).ContinueWith(finished => finished.Result == changed.Task
                ? changed.Task.Result
                : throw new TimeoutException("The auth state did not change within " + timeout), TaskScheduler.Default);
        }

        public void Dispose()
        {
            Auth.Dispose();
            Invalidated.Dispose();
        }

        public static SecureString Secure(string text)
        {
            var secure = new SecureString();
            Array.ForEach(text.ToArray(), secure.AppendChar);
            return secure;
        }

        /// <summary>
        /// A dependency the tested path never calls: every call fails.
        /// </summary>
        public static T Unused<T>() where T : class => new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>();
    }

    /// <summary>
    /// Keeps the toasts the view models show instead of showing them.
    /// </summary>
    internal sealed class RecordingToasts : IMessageToastService
    {
        public List<(string Message, bool IsError)> Shown { get; } = new List<(string, bool)>();

        public void Show(string message, bool isError, TrackingKey placement, bool showIcon = false)
        {
            lock (Shown)
            {
                Shown.Add((message, isError));
            }
        }
    }

    /// <summary>
    /// Keeps the tracked events.
    /// </summary>
    internal sealed class RecordingTracker : IMetaEventTracker
    {
        public List<object> Events { get; } = new List<object>();

        public void Track<TEvent>(TEvent instance, EventMetadata forcedMetadata = null)
            where TEvent : class
        {
            lock (Events)
            {
                Events.Add(instance);
            }
        }
    }
}
