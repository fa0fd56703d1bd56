namespace Foundation.Composition;

/// <summary>
///  How a container is built: <see cref="CompositionContainerOptionsBuilder"/> overrides single values.
/// </summary>
public sealed record CompositionContainerOptions
{
    public static CompositionContainerOptions Default { get; } = new()
    {
        ValidateOnBuild = true,
        InspectOnBuild = true,
        InitializeModuleScopeServices = true,
    };

    /// <summary>Every registration is checked to be resolvable when the container is built.</summary>
    public bool ValidateOnBuild { get; init; }

    /// <summary>Registrations are checked for conflicts with each other and with the parent's.</summary>
    public bool InspectOnBuild { get; init; }

    /// <summary>The container's <see cref="IContainerScopeService"/>s are initialized when it is built.</summary>
    public bool InitializeModuleScopeServices { get; init; }
}
