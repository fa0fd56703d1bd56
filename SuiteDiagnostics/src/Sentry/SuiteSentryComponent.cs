/*
 * Adds the four suite-specific providers of secret, release, user and device data to the base
 * Sentry component's registrations, each as a singleton.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.ErrorTracking.Sentry;

namespace Suite.Diagnostics.Sentry
{
    [Export(typeof(ICompositionComponent))]
    [SuppressMessage(RuleCategories.AsynchronousUsageRules, "VSTHRD200:Async method name must end with 'Async'", Justification = "Required interface implementation")]
    [SuppressMessage(RuleCategories.AsynchronousUsageRules, "AsyncFixer01:Don't unnecessarily mark the method as async", Justification = "Required interface implementation")]
    public sealed class SuiteSentryComponent : SentryErrorTrackerComponent
    {
        public override void Register(ICompositionRegistrar registrar)
        {
            // The base registrations run before the suite's own four, so whatever the base class
            // registers is already in place when these are added.
            base.Register(registrar);

            registrar.RegisterSingleton<ISentrySecret, SentrySecret>();
            registrar.RegisterSingleton<ISentryRelease, SentryRelease>();
            registrar.RegisterSingleton<ISentryUser, SentryUser>();
            registrar.RegisterSingleton<ISentryDevice, SentryDevice>();
        }
    }
}
