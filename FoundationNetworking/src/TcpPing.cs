/*
 * Measures how long a TCP round trip to a host takes: connecting, sending an empty payload,
 * shutting the socket down and disconnecting, returned as a TimeSpan. Host strings are used
 * directly when they parse as IP addresses and are otherwise resolved through DNS, picking a
 * random address and preferring IPv4. The many Send and SendAsync overloads fill in port 80 and,
 * for the async ones, a four-second timeout, then funnel into the two IPEndPoint overloads that do
 * the work. Sockets come from the injected factory and are handed back to it and disposed after
 * each attempt. Errors are logged and wrapped in TcpPingException; the async path throws
 * TimeoutException when the timeout passes first.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Networking;
using Foundation.Networking.Sockets;
using NLog;

namespace Foundation.Networking;
public sealed class TcpPing
{
    /// <summary>
    /// Zero-length payload, so the measured time covers only connect, the empty send, shutdown and
    /// disconnect, with no data transfer.
    /// </summary>
    static readonly Byte[] _data = Array.Empty<Byte>();
    static readonly ILogger _logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Used only by the SendAsync overloads that take no timeout; the synchronous Send path has no
    /// timeout and blocks for as long as the socket calls take.
    /// </summary>
    static readonly TimeSpan _defaultTimeout = TimeSpan.FromSeconds(4d);

    /// <summary>
    /// Supplies every socket and gets each one back through FinalizeSocket.
    /// </summary>
    readonly ISocketFactory _socketFactory;

    public TcpPing(ISocketFactory socketFactory)
    {
        Check.NotNull(socketFactory, nameof(socketFactory));

        _socketFactory = socketFactory;
    }

    /// <summary>
    /// Runs the whole exchange as one task so SendAsync(IPEndPoint, TimeSpan) can race it against a
    /// delay; disconnecting with false means the socket is not kept for reuse.
    /// </summary>
    internal static async Task _transmitAsync(Socket sock, IPEndPoint address)
    {
        await sock.ConnectAsync(address).ConfigureAwait(false);
        await sock.SendAsync(_data, 0, _data.Length).ConfigureAwait(false);
        sock.Shutdown(SocketShutdown.Both);
        await sock.DisconnectAsync(false).ConfigureAwait(false);
    }

    static IPEndPoint _parseHost(
        String host
      , Int32 port)
    {
        // sanity check
        if (IPAddress.TryParse(host, out var address))
        {
            return new IPEndPoint(address, port);
        }

        // bust the dns - could get or could have multiple results; this is fine and normal
        address = GetHostIPAddress(host);

        if (!address.IsAny())
        {
            return new IPEndPoint(address, port);
        }

        // The host appears twice in the message because both placeholders {0} refer to it.
        throw new ArgumentException(
            String.Format(CultureInfo.InvariantCulture, "An error occurred reading host data from the string '{0}'; could not parse a valid IP Address or endpoint from specified data '{0}:{1}'.", host, port));
    }

    /// <summary>
    /// Same rules as _parseHost, but awaits the DNS lookup instead of blocking on it.
    /// </summary>
    static async ValueTask<IPEndPoint> _parseHostAsync(
        String host
      , Int32 port)
    {
        // sanity check
        if (IPAddress.TryParse(host, out var address))
        {
            return new IPEndPoint(address, port);
        }

        // bust the dns - could get or could have multiple results; this is fine and normal
        address = await GetHostIPAddressAsync(host).ConfigureAwait(false);

        if (!address.IsAny())
        {
            return new IPEndPoint(address, port);
        }

        throw new ArgumentException(
            String.Format(CultureInfo.InvariantCulture, "An error occurred reading host data from the string '{0}'; could not parse a valid IP Address or endpoint from specified data '{0}:{1}'.", host, port));
    }

    /// <summary>
    /// Picks from IPv4 results when there are any and from all results otherwise; for example [v6a,
    /// v4a, v4b] yields v4a or v4b, while [v6a] yields v6a. Exceptions from the DNS call itself
    /// propagate unchanged to the caller.
    /// </summary>
    static IPAddress GetHostIPAddress(String host)
    {
        Check.NotNull(host, nameof(host));

        // could be great - could be an error
        var results = Dns.GetHostAddresses(host);

        if (results.IsEmpty())
        {
            _logger.Warn(CultureInfo.InvariantCulture, "Dns did not report any addresses for '{0}', returning Any address.", host);

            // host is blank; return ANY domain
            return IPAddress.Any;
        }

        // choose a random element from the results, preferring IPv4 ones
        var ipv4 = Array.FindAll(results, a => a.AddressFamily == AddressFamily.InterNetwork);
        return (ipv4.IsEmpty() ? results : ipv4).GetRandomElement();
    }

    /// <summary>
    /// Async twin of GetHostIPAddress with the same empty-result fallback and IPv4 preference.
    /// </summary>
    static async Task<IPAddress> GetHostIPAddressAsync(String host)
    {
        Check.NotNull(host, nameof(host));

        // could be great - could be an error
        var results = await Dns.GetHostAddressesAsync(host).ConfigureAwait(false);

        if (results.IsEmpty())
        {
            _logger.Warn(CultureInfo.InvariantCulture, "Dns did not report any addresses for '{0}', returning Any address.", host);

            // host is blank; return ANY domain
            return IPAddress.Any;
        }

        // choose a random element from the results, preferring IPv4 ones
        var ipv4 = Array.FindAll(results, a => a.AddressFamily == AddressFamily.InterNetwork);
        return (ipv4.IsEmpty() ? results : ipv4).GetRandomElement();
    }

    /// <summary>
    /// Port defaults to 80.
    /// </summary>
    public TimeSpan Send(String host)
    {
        Check.NotEmpty(host, nameof(host));

        // default port
        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}", "tcp", host);

        return Send(host, 80);
    }


    /// <summary>
    /// Exceptions here are logged and swallowed because this runs in finally blocks, where throwing
    /// would replace the elapsed time being returned or the exception already in flight.
    /// </summary>
    private void FinalizeSocket(Socket socket)
    {
        try
        {
            _socketFactory.DestroySocket(socket);
            socket.Dispose();
        }
        catch (Exception ex)
        {
            _logger.Error(ex, CultureInfo.InvariantCulture, "Exception while disposing socket.", Array.Empty<Object>());
        }
    }

    /// <summary>
    /// Host resolution happens before the worker's try block, so DNS failures and the
    /// ArgumentException reach the caller directly rather than as TcpPingException.
    /// </summary>
    public TimeSpan Send(String host, Int32 port)
    {
        Check.NotEmpty(host, nameof(host));
        Check.InRange(ref port, nameof(port), 0, 65535);

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", host, port);

        // parse the IPAddress now, to use the send with IPAddress and port
        var endpoint = _parseHost(host, port);

        return Send(endpoint);
    }

    public TimeSpan Send(IPAddress host)
    {
        Check.NotNull(host, nameof(host));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}", "tcp", host);

        // default port
        return Send(host, 80);
    }


    public TimeSpan Send(IPAddress host, Int32 port)
    {
        Check.NotNull(host, nameof(host));
        Check.InRange(ref port, nameof(port), 0, 65535);

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", host, port);

        var endpoint = new IPEndPoint(host, port);

        return Send(endpoint);
    }

    /// <summary>
    /// Blocking worker behind every synchronous overload: the stopwatch spans connect through
    /// disconnect, any socket error is logged and rethrown as TcpPingException carrying the
    /// endpoint text, and the socket is finalized on both outcomes.
    /// </summary>
    public TimeSpan Send(IPEndPoint endPoint)
    {
        Check.NotNull(endPoint, nameof(endPoint));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}", "tcp", endPoint);

        // this is the only one that matters (also async)
        var client = _socketFactory.CreateSocket();

        try
        {
            // timer start
            var sw = ValueStopwatch.StartNew();

            // ok to connect
            client.Connect(endPoint);
            // Sends zero bytes; the call still goes through the connected socket but transfers
            // nothing.
            client.Send(_data, 0, _data.Length, SocketFlags.None);

            client.Shutdown(SocketShutdown.Both);
            client.Disconnect(false);

            // timer end
            var elapsed = sw.Elapsed;

            // return time for send
            _logger.Info(CultureInfo.InvariantCulture, "{0} trans to {1} = {2} milli", "tcp", endPoint, elapsed.TotalMilliseconds);

            return elapsed;
        }
        catch (Exception ex)
        {
            // The endpoint text becomes the TcpPingException message, with the socket error as its
            // inner exception.
            var inner = String.Format(CultureInfo.InvariantCulture, "{0}", endPoint);

            _logger.Error(ex, CultureInfo.InvariantCulture, "{0} fail {1}", "tcp", inner);

            throw new TcpPingException(inner, ex);
        }
        finally
        {
            // finalize
            FinalizeSocket(client);
        }
    }

    /// <summary>
    /// Defaults to port 80 and the four-second timeout.
    /// </summary>
    public async Task<TimeSpan> SendAsync(String host)
    {
        Check.NotEmpty(host, nameof(host));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}", "tcp", host);

        return await SendAsync(host, 80, _defaultTimeout).ConfigureAwait(false);
    }

    public async Task<TimeSpan> SendAsync(String host, TimeSpan timeout)
    {
        Check.NotEmpty(host, nameof(host));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", host, timeout);

        return await SendAsync(host, 80, timeout).ConfigureAwait(false);
    }

    public async Task<TimeSpan> SendAsync(String host, Int32 port)
    {
        Check.NotEmpty(host, nameof(host));
        Check.InRange(ref port, nameof(port), 0, 65535);

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", host, port);

        return await SendAsync(host, port, _defaultTimeout).ConfigureAwait(false);
    }

    public async Task<TimeSpan> SendAsync(
        String host
      , Int32 port
      , TimeSpan timeout)
    {
        Check.NotEmpty(host, nameof(host));
        Check.InRange(ref port, nameof(port), 0, 65535);

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", "tcp", host, port, timeout);

        // As with the synchronous path, resolution errors are thrown before the worker's try block
        // and are not wrapped.
        var endpoint = await _parseHostAsync(host, port);

        return await SendAsync(endpoint, timeout).ConfigureAwait(false);
    }

    public async Task<TimeSpan> SendAsync(IPAddress host)
    {
        Check.NotNull(host, nameof(host));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}", "tcp", host);

        return await SendAsync(host, 80, _defaultTimeout).ConfigureAwait(false);
    }


    public async Task<TimeSpan> SendAsync(IPAddress host, TimeSpan timeout)
    {
        Check.NotNull(host, nameof(host));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", host, timeout);

        // default port
        return await SendAsync(host, 80, timeout).ConfigureAwait(false);
    }

    public async Task<TimeSpan> SendAsync(IPAddress host, Int32 port)
    {
        Check.NotNull(host, nameof(host));
        Check.InRange(ref port, nameof(port), 0, 65535);

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", host, port);

        return await SendAsync(host, port, _defaultTimeout).ConfigureAwait(false);
    }


    public async Task<TimeSpan> SendAsync(IPAddress host, Int32 port, TimeSpan timeout)
    {
        Check.NotNull(host, nameof(host));
        Check.InRange(ref port, nameof(port), 0, 65535);

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}:{3}", "tcp", host, port, timeout);

        var endpoint = new IPEndPoint(host, port);

        return await SendAsync(endpoint, timeout).ConfigureAwait(false);
    }

    public async Task<TimeSpan> SendAsync(IPEndPoint endPoint)
    {
        Check.NotNull(endPoint, nameof(endPoint));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}", "tcp", endPoint);

        return await SendAsync(endPoint, _defaultTimeout).ConfigureAwait(false);
    }

    /// <summary>
    /// Races _transmitAsync against Task.Delay(timeout). If the transmission finishes first, its
    /// result or fault decides the outcome; if the delay wins, control leaves the try without
    /// returning, finally returns the socket to the factory, and a TimeoutException is thrown. For
    /// instance, with a 4 s timeout and a 6 s connect, the delay wins and the message reports about
    /// 4000 ms.
    /// </summary>
    public async Task<TimeSpan> SendAsync(IPEndPoint endPoint, TimeSpan timeout)
    {
        Check.NotNull(endPoint, nameof(endPoint));

        _logger.Trace(CultureInfo.InvariantCulture, "{0}:{1}:{2}", "tcp", endPoint, timeout);

        // observe the abandoned transmission so its failure gets logged
        async void ObserveTransmission(Task transmission)
        {
            // An async void method cannot pass errors to a caller, so every exception is caught
            // and logged here rather than left unobserved.
            try
            {
                await transmission.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "{0} fail {1}", "tcp", endPoint);
            }
        }

        // this is the only one that matters (also async)
        var client = CreateSocket();

        // Declared outside the try so the timeout path after the finally block can still reach the
        // pending task and the measured time.
        Task task;
        TimeSpan elapsed;

        try
        {
            // timer start
            var sw = ValueStopwatch.StartNew();

            // ok to connect
            task = _transmitAsync(client, endPoint);

            // wait for first task to complete
            var first = await Task.WhenAny(task, Task.Delay(timeout))
                                  .ConfigureAwait(false);

            // timer end
            elapsed = sw.Elapsed;

            // return time for send
            if (Equals(first, task))
            {
                // return any exception
                if (first.Status != TaskStatus.RanToCompletion)
                {
                    // Awaiting a faulted or canceled task rethrows its exception, which the catch
                    // below logs and wraps in TcpPingException.
                    await first.ConfigureAwait(false);
                }

                // happy
                _logger.Info(CultureInfo.InvariantCulture, "{0} trans to {1} = {2} milli", "tcp", endPoint, elapsed.TotalMilliseconds);

                // Returning here still runs the finally block, so the socket is finalized before
                // the caller sees the result.
                return elapsed;
            }
        }
        catch (Exception ex)
        {
            var inner = String.Format(CultureInfo.InvariantCulture, "{0}", endPoint);

            _logger.Error(ex, CultureInfo.InvariantCulture, "{0} fail {1}", "tcp", inner);

            throw new TcpPingException(inner, ex);
        }
        finally
        {
            // finalize
            FinalizeSocket(client);
        }

        // looks bad     
        var str = String.Format(CultureInfo.InvariantCulture, "Time out {0} {1} milli", endPoint, elapsed.TotalMilliseconds);

        // unhappy
        _logger.Info(CultureInfo.InvariantCulture, "{0} fail {1}", "tcp", str);

        // By this point the socket has already been finalized while the transmission may still be
        // pending; the call does not wait, it only attaches logging to whatever the task ends
        // with.
        ObserveTransmission(task);

        // timeout
        throw new TimeoutException(str);
    }

    /// <summary>
    /// Wraps the factory call used by the async worker; the synchronous worker calls the factory
    /// directly.
    /// </summary>
    private Socket CreateSocket()
    {
        return _socketFactory.CreateSocket();
    }
}
