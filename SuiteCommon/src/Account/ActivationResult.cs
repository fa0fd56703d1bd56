using System.Runtime.Serialization;

namespace Suite.Common.Account
{
    /// <summary>
    /// Serialized through the data contract and compared by value as a record, so two results with
    /// the same flag and message are equal. The message is not cleared on success; callers should
    /// read it only when IsSuccess is false.
    /// </summary>
    [DataContract]
    public record ActivationResult
    {
        /// <summary>
        /// If true, request was successful.
        /// </summary>
        [DataMember]
        public bool IsSuccess { get; set; }

        /// <summary>
        /// If IsSuccess == false, contains error message.
        /// </summary>
        [DataMember]
        public string? ErrorMessage { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationResult"/> class.
        /// </summary>
        /// <param name="isSuccess">Value indicating whether request was successful.</param>
        /// <param name="errorMessage">Error message.</param>
        public ActivationResult(bool isSuccess, string? errorMessage)
        {
            IsSuccess = isSuccess;
            ErrorMessage = errorMessage;
        }
    }
}
