/*
 * Presenter contract: Present returns a bool outcome, while TryPresentAndAcquire reports no result
 * to callers.
 */
namespace Suite.Client.Av.Presentation
{
    public interface IScheduleFirstScanPromptPresenter
    {
        bool Present();

        void TryPresentAndAcquire();
    }
}
