/*
 * Keeps the tracking environment global property in step with the current environment's name.
 * Initialize subscribes to the provider's change event and then writes the current name once, and
 * each later change writes it again. Dispose removes the handler, so it only has an effect after
 * Initialize has run.
 */
using System;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Tracking.Distribution.Events;

namespace Suite.Common.Tracking
{
    internal sealed class EnvironmentGlobalPropertyAppender : IContainerScopeService, IDisposable
    {
        private readonly ISuiteEnvironmentProvider environmentProvider;
        private readonly IGlobalPropertyAppender globalPropertyAppender;

        public EnvironmentGlobalPropertyAppender(ISuiteEnvironmentProvider environmentProvider,
            IGlobalPropertyAppender globalPropertyAppender)
        {
            Check.NotNull(environmentProvider, nameof(environmentProvider));
            Check.NotNull(globalPropertyAppender, nameof(globalPropertyAppender));

            this.environmentProvider = environmentProvider;
            this.globalPropertyAppender = globalPropertyAppender;
        }

        public void Initialize()
        {
            // Subscribing before the first write means a change raised between the two steps still
            // ends with the latest name written.
            environmentProvider.EnvironmentChanged += OnEnvironmentChanged;

            AppendEnvironment();
        }

        public void Dispose()
        {
            environmentProvider.EnvironmentChanged -= OnEnvironmentChanged;
        }

        private void OnEnvironmentChanged(object sender, EventArgs e)
        {
            AppendEnvironment();
        }

        private void AppendEnvironment()
        {
            globalPropertyAppender.AddGlobalProperty(
                PropertyNames.Environment,
                environmentProvider.Environment.Name);
        }
    }
}
