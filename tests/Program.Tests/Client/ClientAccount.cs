using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security;
using System.Threading.Tasks;
using Castle.DynamicProxy;
using Foundation.Auth;
using Foundation.Common;
using Foundation.Common.Security;
using Foundation.Common.Serialization;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using Foundation.Tracking;
using Microsoft.Extensions.Logging.Abstractions;
using Suite.Client.Account;
using Suite.Client.Communication;
using Suite.Client.Presentation.ViewModels.Toasts;
using Suite.Common.Account;
using Suite.Common.Communication.Callbacks;
using Suite.Common.Communication.Commands;
using Suite.Common.Communication.Queries;

namespace Program.Tests.Client
{
    /// <summary>
    /// The client's account services as its account component joins them, over the client's RPC
    /// classes, and the service stand-in answering as the service's account does for the one user
    /// it holds: a sign-in comes back as an auth state callback, the profile as the answer to the
    /// profile query.
    /// </summary>
    internal sealed class ClientAccount : IDisposable
    {
        public const string Email = "user@example.com";
        public const string Password = "user-password";

        public static readonly ProfileInfo Profile = new ProfileInfo { FirstName = "Ada", LastName = "Byron" };

        /// <summary>
        /// A new token per account, so only tokens this instance issued get the profile.
        /// </summary>
        private readonly IssuedToken _accessToken = new IssuedToken("access-" + Guid.NewGuid());
        private AuthState _state = AuthState.Unauthorized;

        public ClientAccount(ServiceStandIn service)
        {
            service.OnCommand = command =>
            {
                if (command is SignInCommand signIn)
                {
                    // The email matches whatever its case, the password only exactly.
                    _state = IsUsersPassword(signIn) && string.Equals(signIn.Email, Email, StringComparison.OrdinalIgnoreCase)
                        ? new AuthState(_accessToken, new IssuedToken("refresh"), new SubscriptionInfo { Email = Email })
                        : AuthState.Unauthorized;
                    // A failed sign-in still pushes a callback, with Unauthorized and
                    // InvalidCredentials.
                    service.Push(new AuthStateCallback(_state, _state.IsAuthorized() ? Reason.Empty : AuthStateReason.InvalidCredentials));
                }
                else if (command is SignOutCommand)
                {
                    _state = AuthState.Unauthorized;
                    service.Push(new AuthStateCallback(_state, Reason.Empty));
                }
            };
            // Any other query throws, so a query the test did not plan for fails it.
            service.Answer = query => query switch
            {
                AuthStateQuery => new AuthStateResponse(_state),
                ProfileInfoQuery profile => new ProfileInfoResponse(_accessToken.Equals(profile.AccessToken) ? Profile : ProfileInfo.Empty),
                _ => throw new InvalidOperationException("No answer for " + query.GetType().Name)
            };

            var initialization = new InitializationRoutines();
            Invalidated = new CommunicationInvalidatedActions(service.Availability);
            Auth = new AuthControlService(NullLogger<AuthControlService>.Instance, service.Service, initialization,
                new PluginInitializationRoutines(), Invalidated, new ChannelInvalidationRoutines(), service.Callbacks);
            // Initialize asks for the first auth state; the wait below blocks the constructor
            // until it comes.
            Auth.Initialize();
            // The client's first auth state is the service's, asked for at start.
            initialization.WaitForInitializationAsync().GetAwaiter().GetResult();
        }

        public CommunicationInvalidatedActions Invalidated { get; }

        public AuthControlService Auth { get; }

        public Task<AuthState> NextAuthStateAsync(Func<AuthState, bool> condition)
        {
            // Continuations run asynchronously, so awaiting code does not run inline inside the
            // AuthStateChanged raise.
            var changed = new TaskCompletionSource<AuthState>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Assigned first so the lambda can refer to itself and unsubscribe.
            EventHandler<ValueEventArgs<AuthStateChangedData>> handler = null!;
            handler = (_, e) =>
            {
                if (condition(e.Value.AuthState))
                {
                    // Only the first matching state completes the task; states after it are
                    // ignored.
                    Auth.AuthStateChanged -= handler;
                    changed.TrySetResult(e.Value.AuthState);
                }
            };
            Auth.AuthStateChanged += handler;
            // Subscribed before it returns, so a caller that starts the sign-in next cannot miss
            // the change. Times out after 30 seconds.
            return Wait.ForAsync(changed.Task);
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

        /// <summary>
        /// The password comes protected, as the service's sign-in handler exposes it.
        /// </summary>
        private static bool IsUsersPassword(SignInCommand signIn)
        {
            // Both the exposed bytes and the rebuilt SecureString are disposed once the comparison
            // is done.
            using (ObjectProtector.ExposeBytes(signIn.Password, out var bytes))
            using (var password = SecureStringSerializer.Deserialize(bytes))
            {
                // NetworkCredential gives the SecureString back as plain text for the comparison.
                return new NetworkCredential(string.Empty, password).Password == Password;
            }
        }
    }

    /// <summary>
    /// A token the stand-in issues, in place of the platform's.
    /// </summary>
    [Serializable]
    internal sealed class IssuedToken : IAuthToken, ISerializable
    {
        public IssuedToken(string value)
        {
            Value = value;
        }

        /// <summary>
        /// The deserialization constructor that ISerializable requires; a token rebuilt from its
        /// serialized form comes through here.
        /// </summary>
        private IssuedToken(SerializationInfo info, StreamingContext context)
        {
            Value = info.GetString(nameof(Value));
        }

        public string Value { get; }

        /// <summary>
        /// Equal by Value, not by reference, so a token rebuilt from its serialized form equals the
        /// one issued.
        /// </summary>
        public bool Equals(IAuthToken? other) => other is IssuedToken token && token.Value == Value;

        public override bool Equals(object? obj) => obj is IAuthToken token && Equals(token);

        /// <summary>
        /// Hashed by Value, to agree with Equals.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();

        public void GetObjectData(SerializationInfo info, StreamingContext context) => info.AddValue(nameof(Value), Value);
    }

    /// <summary>
    /// Keeps the toasts the view models show instead of showing them.
    /// </summary>
    internal sealed class RecordingToasts : IMessageToastService
    {
        public List<(string Message, bool IsError)> Shown { get; } = new List<(string, bool)>();

        public void Show(string message, bool isError, TrackingKey placement, bool showIcon = false)
        {
            // Locked because toasts can be shown from pool threads.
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

    internal static class Wait
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Calls and callbacks finish on pool threads; this waits for their effect.
        /// </summary>
        public static async Task UntilAsync(Func<bool> condition)
        {
            // Polls every 20 ms. A condition that is still false after 30 seconds throws
            // TimeoutException.
            var deadline = DateTime.UtcNow + Timeout;
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The expected state was not reached.");
                }

                await Task.Delay(20).ConfigureAwait(false);
            }
        }

        public static async Task<T> ForAsync<T>(Task<T> task)
        {
            // On timeout the task is not cancelled; it only stops being awaited.
            if (await Task.WhenAny(task, Task.Delay(Timeout)).ConfigureAwait(false) != task)
            {
                throw new TimeoutException("Nothing came within " + Timeout);
            }

            // Awaited again to give the result, or rethrow the task's exception.
            return await task.ConfigureAwait(false);
        }
    }
}
