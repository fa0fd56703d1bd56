using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Suite.Client.Tracking;
using Xunit;

namespace Program.Tests.Client
{
    /// <summary>
    /// The events the client's tracking services report, in the JSON form the event tracker sends
    /// them in.
    /// </summary>
    public sealed class TrackingTests
    {
        /// <summary>
        /// A second after it starts, the client reports its start with the reason under the
        /// schema's "reason" key.
        /// </summary>
        [Fact]
        public async Task AppStartIsReportedWithItsReason()
        {
            var tracker = new RecordingTracker();
            using var service = new AppStartTrackingService(tracker);
            service.Initialize();

            await Wait.UntilAsync(() => tracker.Events.Count == 1).ConfigureAwait(false);

            Assert.Equal("MainAppAndStartupProcessExited", (string?)JObject.FromObject(tracker.Events.Single())["reason"]);
        }
    }
}
