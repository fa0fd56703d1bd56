/*
 * Contract for a control whose visibility can be read and set.
 */
namespace Suite.Client.Presentation.ViewModels.Update
{
    public interface IUpdateControl
    {
        bool IsVisible { get; set; }
    }
}
