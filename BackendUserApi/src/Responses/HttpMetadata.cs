/*
 * Records transport details of one request: status code, socket error, request id, URI, duration
 * and extra properties.
 */
namespace Backend.UserApi.Responses;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

public class HttpMetadata
{
    public HttpStatusCode? StatusCode { get; internal set; }
    /// <summary>
    /// Null means no socket error was recorded; PopulateErrorResponse treats null and Success the
    /// same way.
    /// </summary>
    public SocketError? SocketCode { get; internal set; }
    public string? RequestId { get; internal set; }
    public Uri? RequestUri { get; internal set; }
    public TimeSpan Duration { get; internal set; } = default;
    /// <summary>
    /// Getter-only and initialized here, so Properties is never null, though it may be empty.
    /// </summary>
    public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
}
