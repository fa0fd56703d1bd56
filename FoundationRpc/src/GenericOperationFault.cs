using System.Runtime.Serialization;

namespace Foundation.Rpc
{
    /// <summary>
    /// The one fault contract of the command/query channel: names the failed operation, carries
    /// its message and, when the service gave them, structured <see cref="Fault"/> details.
    /// </summary>
    [DataContract]
    public sealed class GenericOperationFault
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string Operation { get; set; }

        [DataMember]
        public Fault Details { get; set; }
    }
}
