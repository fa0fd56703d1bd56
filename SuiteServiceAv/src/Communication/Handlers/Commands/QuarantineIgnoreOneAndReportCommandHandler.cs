/*
 * Handles a request to report one quarantined item as a false positive and then ignore it. The
 * item is looked up in the quarantine contents by Id. It is passed as a one-element array, with
 * the user's note, to the feedback reporting service. Only after that report completes is it
 * handed to the quarantine's Ignore. A FeedbackReportException is turned into an RPC fault that
 * carries its message and reason.
 */
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc;
using Foundation.Rpc.Server;
using Suite.Common.Av.Communication.Commands;
using Suite.Common.Av.Communication.Faults;
using Suite.Service.Av.Reporting.Feedback;
using Suite.Service.Communication.Handlers.Commands;
using Calvotor.Abstractions.Quarantine;

namespace Suite.Service.Av.Communication.Handlers.Commands
{
    internal sealed class QuarantineIgnoreOneAndReportCommandHandler : CommandHandler<QuarantineIgnoreOneAndReportCommand>
    {
        private readonly IQuarantineContents _quarantineContents;
        private readonly IFeedbackReportingService _reportingService;
        private readonly IQuarantine _quarantine;

        public QuarantineIgnoreOneAndReportCommandHandler(IQuarantineContents quarantineContents, IFeedbackReportingService reportingService, IQuarantine quarantine)
        {
            Check.NotNull(quarantineContents, nameof(quarantineContents));
            Check.NotNull(reportingService, nameof(reportingService));
            Check.NotNull(quarantine, nameof(quarantine));

            _quarantineContents = quarantineContents;
            _reportingService = reportingService;
            _quarantine = quarantine;
        }

        protected override async Task HandleAsync(QuarantineIgnoreOneAndReportCommand command, ICallerIdentity callerIdentity)
        {
            // First throws InvalidOperationException when no contents item has the command's Id.
            // That exception is not caught here, so the item is neither reported nor ignored.
            try
            {
                // Find the instance
                await _reportingService.ReportFalsePositiveAsync(new[] { _quarantineContents.Items.First(x => x.Id == command.Item.Id) }, command.UserNote).ConfigureAwait(false);

                // Get rid of it
                _quarantine.Ignore(command.Item);
            }
            catch (FeedbackReportException ex)
            {
                throw FaultFactory.CreateFaultException(Strings.InvalidOperationExceptionWith1Parameters, ex.Message, new ReportFalsePositiveFault(ex.Reason));
            }
        }
    }
}
