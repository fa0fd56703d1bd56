/*
 * Exception for failed feedback reports that carries a settable Reason alongside the message.
 */
using System;
using System.Runtime.Serialization;
using Foundation.Common;

namespace Suite.Service.Av.Reporting.Feedback
{
  [Serializable]
  public class FeedbackReportException : Exception
  {
    public FeedbackReportException()
    {
      // Every constructor starts Reason at Reason.Empty, so it holds that value until it is
      // assigned.
      Reason = Reason.Empty;
    }

    public FeedbackReportException(string message)
      : base(message)
    {
      Reason = Reason.Empty;
    }

    public FeedbackReportException(string message, Exception innerException)
      : base(message, innerException)
    {
      Reason = Reason.Empty;
    }

    protected FeedbackReportException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      Reason = Reason.Empty;
    }

    public Reason Reason { get; set; }
  }
}
