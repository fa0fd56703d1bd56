using Backend.UserApi.Model.Enums;
using System;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Base class for responses received from backend server
    /// </summary>
    [DataContract]
    [Serializable]
    public abstract class BaseBackendResponse : BaseResponse
    {
        /// <summary>
        /// Gets or sets Error from backend server, set when Result == Failure
        /// </summary>
        [DataMember(Name="error")]
        public string Error { get; internal set; }

        /// <summary>
        /// Gets or sets and internal flag that indicates whether deserialization was ok or not
        /// </summary>
        public bool DeserializingSucceeded { get; internal set; }

        /// <summary>
        /// Gets and Raw result from server
        /// </summary>
        [DataMember(Name = "result")]
        public string RawResult { get; internal set; }

        /// <summary>
        /// Gets and Result value from server
        /// </summary>
        public ResponseResult Result { get; internal set; }

        /// <summary>
        /// Default Constructor.
        /// </summary>
        protected BaseBackendResponse() { }

        /// <summary>
        /// Marks this response as failed to parse; the message may be null, and the instance is
        /// returned so calls can chain.
        /// </summary>
        internal BaseBackendResponse SetError(string errorMessage=null)
        {
            DeserializingSucceeded = false;
            Error = errorMessage;
            return this;
        }

        /// <summary>
        /// Stores the raw server result text together with its parsed value; Result is not read
        /// from RawResult by itself.
        /// </summary>
        internal BaseBackendResponse SetResult(string rawResult,ResponseResult responseResult)
        {
            RawResult = rawResult;
            Result = responseResult;
            return this;
        }

        /// <summary>
        /// Uses to mark deserializing was ok.
        /// </summary>
        /// <param name="ctx"></param>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext ctx)
        {
            // Runs before members are filled, so the flag is true only when the serializer
            // actually built this object; code that creates the object directly leaves it false.
            DeserializingSucceeded = true;
        }
    }

}
