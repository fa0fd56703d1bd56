/*
 * Holds the HTTP metadata and caught exception that every response carries, whether or not the
 * request succeeded.
 */
namespace Backend.UserApi.Responses;

using System;
using System.Net;
using System.Runtime.Serialization;

[DataContract]
public abstract class BaseResponse
{
    public HttpMetadata? Metadata { get; internal set; }
    public Exception? Exception { get; internal set; }
#region Helpers/Extensions

    /// <summary>
    /// True only for status 200; a null Metadata, a null StatusCode or any other code such as 204
    /// gives false.
    /// </summary>
    public virtual bool RequestSucceeded => Metadata?.StatusCode == HttpStatusCode.OK;

#endregion
}
