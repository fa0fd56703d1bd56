/*
 * Registers and unregisters IMenuControls instances, and each call returns a bool.
 */
namespace Suite.Client.Presentation.ViewModels.Menu
{
    public interface IMenuRegistrar
    {
        bool Register(IMenuControls menuControls);

        bool Unregister(IMenuControls menuControls);
    }
}
