/*
 * Adapts the static MenuManagement registry to IMenuRegistrar by forwarding Register and
 * Unregister and returning their results unchanged.
 */
#region Using Directives

using System.Windows;

using Suite.Client.Presentation.ViewModels.Menu;

#endregion

namespace Suite.Client.Presentation.Views.Attached;

internal class MenuRegistrar : IMenuRegistrar
{
    public bool Register(IMenuControls menuControls)
    {
        return MenuManagement.Register(menuControls);
    }

    public bool Unregister(IMenuControls menuControls)
    {
        return MenuManagement.Unregister(menuControls);
    }
}
