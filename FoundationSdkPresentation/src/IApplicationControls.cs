namespace Foundation.Sdk.Presentation
{
    public interface IApplicationControls
    {
        /// <summary>
        /// Ends the application with the exit code.
        /// </summary>
        void Shutdown(int exitCode);
    }
}
