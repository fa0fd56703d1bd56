namespace Foundation.Composition;

/// <summary>
/// Marker interface to make a <see cref="IContainerScopeService"/> participate container scope 
/// disposal in a priority order with support for async scope disposal.
/// </summary>
public interface IPrioritizedContainerScopeService : IContainerScopeService
{
    /// <summary>
    /// Gets the priority of the service to be disposed as part of priority container scope disposal order. Lower number indicates higher priority.
    /// </summary>
    int Priority { get; }
}
