/*
 * A toast service that takes all of its options as one ToastParameters value.
 */
namespace Suite.Client.Presentation.ViewModels.Toasts
{
    public interface IToastService
    {
        void Show(ToastParameters parameters);
    }
}
