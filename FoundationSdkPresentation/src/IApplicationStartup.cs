namespace Foundation.Sdk.Presentation
{
    /// <summary>
    /// Work the application runs once its main window and view model exist.
    /// </summary>
    public interface IApplicationStartup
    {
        void Run();
    }
}
