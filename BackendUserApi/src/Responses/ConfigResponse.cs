/*
 * Holds backend configuration as a string-to-string dictionary.
 */
namespace Backend.UserApi.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class ConfigResponse : BaseBackendResponse
{
    /// <summary>
    /// Before deserialization, RawResult becomes "OK" and Config an empty dictionary; an instance
    /// that is never deserialized, such as one made by new T(), keeps Config null.
    /// </summary>
    [OnDeserializing]
    internal void Initialize(StreamingContext ctx)
    {
        this.RawResult = "OK";
        Config = new Dictionary<string, string>();
    }

    public Dictionary<string,string> Config { get; internal set; } = null!;
}
