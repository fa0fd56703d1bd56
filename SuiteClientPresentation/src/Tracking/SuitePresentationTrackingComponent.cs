using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Client.Presentation.Tracking;

/// <summary>
/// Представляет класс для подключения зависимостей работы с трекером визуальных компонентов.
/// </summary>
internal sealed class SuitePresentationTrackingComponent : ICompositionComponent
{
    /// <inheritdoc />
    public void Register(ICompositionRegistrar registrar)
    {
        Check.NotNull(registrar);
        // Adds the tracking definitions to the shared singleton collection of scope services
        // instead of replacing earlier registrations.
        registrar.AppendToSingletonCollection<IContainerScopeService, SuitePresentationTrackingDefinitions>(false, true);
    }
}
