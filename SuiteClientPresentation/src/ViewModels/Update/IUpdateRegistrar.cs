/*
 * Adds or removes an IUpdateControl registration, each call returning a bool.
 */
namespace Suite.Client.Presentation.ViewModels.Update
{
    public interface IUpdateRegistrar
    {
        bool Register(IUpdateControl control);
        bool Unregister(IUpdateControl control);
    }
}
