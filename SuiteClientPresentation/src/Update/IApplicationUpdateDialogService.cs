/*
 * An update dialog service whose ShowDialog reports its outcome as a bool.
 */
namespace Suite.Client.Presentation.Update
{
    public interface IApplicationUpdateDialogService
    {
        bool ShowDialog();
    }
}
