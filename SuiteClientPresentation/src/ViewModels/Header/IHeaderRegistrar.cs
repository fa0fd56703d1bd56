/*
 * Registers and unregisters IHeaderControls instances, and each call returns a bool.
 */
namespace Suite.Client.Presentation.ViewModels.Header
{
    public interface IHeaderRegistrar
    {
        bool Register(IHeaderControls headerControls);

        bool Unregister(IHeaderControls headerControls);
    }
}
