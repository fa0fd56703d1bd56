using System.Collections.Generic;
using System.Threading.Tasks;
using Calvotor.Abstractions.Quarantine;

namespace Suite.Service.Av.Reporting.Feedback
{
    /// <summary>
    /// Sends quarantined files the user believes harmless to the antivirus backend.
    /// </summary>
    internal interface IFeedbackReportingService
    {
        Task ReportFalsePositiveAsync(IEnumerable<QuarantineItem> items, string userNote);
    }
}
