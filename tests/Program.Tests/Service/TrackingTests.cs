using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests.Service
{
    /// <summary>
    /// The events the running service reports to the platform backend stand-in's event tracker
    /// (<c>/cws/</c>).
    /// </summary>
    [Collection(ServiceCollection.Name)]
    public sealed class TrackingTests
    {
        private readonly ServiceFixture _service;

        public TrackingTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Once its plugins have loaded, the service reports its start with the reason under the
        /// schema's "reason" key. (Events that other runs left waiting may come along too.)
        /// </summary>
        [Fact]
        public async Task AppStartIsReportedWithItsReason()
        {
            using var http = new HttpClient();
            var deadline = DateTime.UtcNow.AddMinutes(2);
            while (!JArray.Parse(await http.GetStringAsync(new Uri(_service.BackendUrl, "test/received?path=/cws/")).ConfigureAwait(false))
                       .SelectMany(post => post["body"]!)
                       .Any(record => (string?)record["eventname"] == "app_start" && (string?)record["properties"]!["reason"] == "system boot"))
            {
                Assert.True(DateTime.UtcNow < deadline, "No app_start event with its reason was reported.");
                await Task.Delay(500).ConfigureAwait(false);
            }
        }
    }
}
