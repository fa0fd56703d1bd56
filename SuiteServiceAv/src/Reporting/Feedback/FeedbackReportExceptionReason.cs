using Foundation.Common;

namespace Suite.Service.Av.Reporting.Feedback
{
    /// <summary>
    /// Why a false positive report failed, where the client can tell the user more than that it did.
    /// </summary>
    public static class FeedbackReportExceptionReason
    {
        /// <summary>
        /// The backend refused the file for its size.
        /// </summary>
        public static readonly Reason FileSizeLimitExceeded = new Reason(nameof(FileSizeLimitExceeded), Reason.ReasonTrigger.OtherError);
    }
}
