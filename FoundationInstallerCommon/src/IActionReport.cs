/*
 * Reports a named event as succeeded, or as failed with an error message.
 */
namespace Foundation.Installer.Common
{
    public interface IActionReport
    {
        void ReportSuccess(string eventName);

        void ReportFailure(string eventName, string errorMessage);
    }
}
