/*
 * Internal storage that reads and writes a whole UpdateWallData value, one call for each
 * direction.
 */
namespace Suite.Client.Presentation.Update
{
    internal interface IUpdateWallStorage
    {
        UpdateWallData Read();

        void Write(UpdateWallData statistics);
    }
}
