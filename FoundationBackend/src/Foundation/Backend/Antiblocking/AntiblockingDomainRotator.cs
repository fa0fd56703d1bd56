using System;
using Foundation.Annotations;
using Foundation.Backend.Common;
using Foundation.UnifiedApi;
using NLog;

namespace Foundation.Backend.Antiblocking
{
    /// <summary>
    /// An installed rotation; pass it to Uninstall.
    /// </summary>
    public interface IAntiblockingDomainRotatorSession
    {
    }

    /// <summary>
    /// Moves the client to the next domain whenever a request gets no answer from the backend (the
    /// domain may be blocked); answers with an error keep the domain.
    /// </summary>
    internal sealed class AntiblockingDomainRotator : IAntiblockingDomainRotator
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public IAntiblockingDomainRotatorSession Install([NotNull] IApiInvocationFailureObservable observable, [NotNull] IDomainCycler domainCycler)
        {
            Check.NotNull(observable, nameof(observable));
            Check.NotNull(domainCycler, nameof(domainCycler));

            return new Session(observable, domainCycler);
        }

        public void Uninstall(IAntiblockingDomainRotatorSession session)
        {
            (session as Session)?.Dispose();
        }

        private sealed class Session : IAntiblockingDomainRotatorSession, IDisposable
        {
            private readonly IApiInvocationFailureObservable observable;
            private readonly IDomainCycler domainCycler;

            public Session(IApiInvocationFailureObservable observable, IDomainCycler domainCycler)
            {
                this.observable = observable;
                this.domainCycler = domainCycler;
                observable.InvocationFailed += OnInvocationFailed;
            }

            public void Dispose() => observable.InvocationFailed -= OnInvocationFailed;

            private void OnInvocationFailed(object sender, ApiOperationInvokedEventArgs e)
            {
                if (e.Exception is ApiChannelException && e.StatusCode == null)
                {
                    Logger.Debug(e.Exception, "No answer from {0}; cycling the domain.", e.Address);
                    domainCycler.CycleDomain();
                }
            }
        }
    }
}
