namespace Foundation.Sdk.Presentation
{
    using System.Collections.Generic;
    using Composition;
    using Diagnostics;
    using Foundation.Common.Diagnostics;

    public sealed class SdkPresentationDiagnosticsComponent : AggregatedComponent
    {
        // ---------------------------------------- protected methods

        protected override IEnumerable<ICompositionComponent> EnumerateComponents()
        {
            // Registered as a decorator, so it wraps any existing exception previewer; an existing
            // registration is kept, and generic previewers are included.
            yield return CompositionComponent.Create(registrar =>
                registrar.RegisterSingletonDecorator<IExceptionPreviewer, DuceChannelSyncFlushExceptionPreviewer>(overrideExisting: false, includeGenericTypes: true));
        }
    }
}
