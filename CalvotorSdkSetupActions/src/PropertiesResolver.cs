/*
 * Lets callers read and write installer session properties by name through an indexer, for example
 * resolver["CheckDllPath"], without holding the session themselves.
 */
namespace Calvotor.Sdk.Setup.Actions;

internal sealed class PropertiesResolver : IPropertiesResolver
{
    private readonly ISession _session;

    public PropertiesResolver(ISession session)
    {
        _session = session;
    }

    public string this[string property]
    {
        get => _session.GetProperty(property);
        set => _session.SetProperty(property, value);
    }
}
