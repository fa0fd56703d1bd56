/*
 * A debug entry exposing DeviceHash and AccessToken as strings.
 */
namespace Suite.Client.Presentation.ViewModels
{
    public interface IGenericDebugItemViewModel : IDebugItemViewModel
    {
        string DeviceHash { get; }

        string AccessToken { get; }
    }
}
