/*
 * Adds the error and result fields shared by backend replies on top of BaseResponse, plus a
 * DeserializingSucceeded flag that deserialization turns on and SetError turns off.
 */
namespace Backend.UserApi.Responses;

using System.Runtime.Serialization;
using Backend.UserApi.Model.Enums;

[DataContract]
public abstract class BaseBackendResponse : BaseResponse
{
#region Internals

    internal BaseBackendResponse SetError(string? errorMessage = null)
    {
        DeserializingSucceeded = false;
        Error = errorMessage;
        return this;
    }

    internal BaseBackendResponse SetResult(string rawResult, ResponseResult responseResult)
    {
        RawResult = rawResult;
        Result = responseResult;
        return this;
    }

    /// <summary>
    /// Runs before members are read, so any instance produced by deserialization starts out as
    /// succeeded; a later SetError call clears the flag.
    /// </summary>
    [OnDeserializing]
    internal void OnDeserializing(StreamingContext ctx)
    {
        this.DeserializingSucceeded = true;
    }

#endregion

    protected BaseBackendResponse()
    {
    }
    public bool DeserializingSucceeded { get; internal set; }
    [DataMember(Name = "error")]
    public string? Error { get; internal set; }
    [DataMember(Name = "result")]
    public string? RawResult { get; internal set; }
    /// <summary>
    /// Has no DataMember, so it is set by code such as SetResult or the error path and is not read
    /// from the payload.
    /// </summary>
    public ResponseResult Result { get; internal set; }
}
