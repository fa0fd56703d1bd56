namespace Calvotor.Sdk.Setup.Actions.IO
{
    /// <summary>
    /// Deletes folder trees whose paths may be longer than MAX_PATH.
    /// </summary>
    public interface ILongPathHelper
    {
        void DeleteFolder(string path);
    }
}
