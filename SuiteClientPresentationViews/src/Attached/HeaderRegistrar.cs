/*
 * Adapts the static HeaderManagement registry to IHeaderRegistrar by forwarding Register and
 * Unregister and returning their results unchanged.
 */
#region Using Directives

using Suite.Client.Presentation.ViewModels.Header;

#endregion

namespace Suite.Client.Presentation.Views.Attached;

internal class HeaderRegistrar : IHeaderRegistrar
{
    public bool Register(IHeaderControls headerControls)
    {
        return HeaderManagement.Register(headerControls);
    }

    public bool Unregister(IHeaderControls headerControls)
    {
        return HeaderManagement.Unregister(headerControls);
    }
}
