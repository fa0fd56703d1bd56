namespace Foundation.Sdk.Presentation
{
    using System.Collections.Generic;
    using Foundation.Composition;
    using Diagnostics;
    using Foundation.Common.Diagnostics;

    public sealed class SdkPresentationDiagnosticsComponent : AggregatedComponent
    {
        // ---------------------------------------- protected methods

        protected override IEnumerable<ICompositionComponent> EnumerateComponents()
        {
            // Registered as a decorator, so it wraps the existing exception previewer; decorating
            // it twice with this previewer throws.
            yield return CompositionComponent.Create(registrar =>
                registrar.RegisterSingletonDecorator<IExceptionPreviewer, DuceChannelSyncFlushExceptionPreviewer>(canDuplicateRegistration: false));
        }
    }
}
