using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common.Extensions;
using Xunit;

namespace Program.Tests.Common
{
    public class StreamReadTimeoutTests
    {
        [Fact]
        public async Task AReadThatGetsNoDataGivesUpAfterTheTimeout()
        {
            // A package download reads with a timeout, so a connection that stalls is given up and
            // the download resumes rather than waiting for ever.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
                    using (var server = await listener.AcceptTcpClientAsync())
                    {
                        var stream = client.GetStream();
                        var buffer = new byte[16];

                        // Data that comes is read as usual.
                        await server.GetStream().WriteAsync(new byte[] { 1, 2, 3 }, 0, 3);
                        var read = await stream.ReadAsync(buffer, 0, buffer.Length, TimeSpan.FromSeconds(10), CancellationToken.None);
                        Assert.Equal(3, read);

                        await Assert.ThrowsAsync<TimeoutException>(
                            () => stream.ReadAsync(buffer, 0, buffer.Length, TimeSpan.FromMilliseconds(200), CancellationToken.None));
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
