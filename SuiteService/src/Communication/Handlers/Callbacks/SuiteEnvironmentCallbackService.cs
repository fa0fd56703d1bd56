/*
 * Keeps callback clients informed of the current Suite environment. The constructor registers a
 * factory that builds a SuiteEnvironmentCallback from the provider's environment. Initialize
 * subscribes to environment changes so that each change calls Send on the registration, and
 * Dispose undoes both steps.
 */
using System;

using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Rpc.Server;

using Suite.Common;
using Suite.Common.Communication.Callbacks;

namespace Suite.Service.Communication.Handlers.Callbacks;

internal sealed class SuiteEnvironmentCallbackService : ICallbackService
{
    private readonly ICallbackRegistration _callbackRegistration;
    private readonly ISuiteEnvironmentProvider _environmentProvider;

    public SuiteEnvironmentCallbackService(
        ICallbackRegistrar callbackRegistrar,
        ISuiteEnvironmentProvider environmentProvider)
    {
        Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
        Check.NotNull(environmentProvider, nameof(environmentProvider));

        _environmentProvider = environmentProvider;
        // The lambda reads the provider's Environment each time it runs rather than capturing a
        // value now, so it reflects the latest environment.
        _callbackRegistration =
            callbackRegistrar.Register<SuiteEnvironmentCallback>(
                () =>
                    new SuiteEnvironmentCallback(
                        _environmentProvider.Environment));
    }

    public void Initialize()
    {
        _environmentProvider.EnvironmentChanged += EnvironmentChanged;
    }

    public void Dispose()
    {
        // Unsubscribing before disposing the registration keeps a late change event from calling
        // Send on a disposed registration.
        _environmentProvider.EnvironmentChanged -= EnvironmentChanged;
        _callbackRegistration.Dispose();
    }

    private void EnvironmentChanged(object sender, EventArgs args) =>
        _callbackRegistration.Send();
}
