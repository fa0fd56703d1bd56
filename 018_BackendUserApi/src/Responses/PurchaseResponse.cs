/*
 * Reports whether a purchase went through. IsPurchased has no DataMember, so only code in this
 * assembly sets it, and the OnDeserializing hook only resets the base RawResult.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    [DataContract]
    public class PurchaseResponse : BaseBackendResponse {
        bool isPurchased;
        
        public PurchaseResponse() {
        }

        public bool IsPurchased {
            get => isPurchased;
            internal set => isPurchased = value;
        }
        
        [OnDeserializing]
        internal void Initialize(StreamingContext ctx) {
            RawResult = "";
        }
    }
}
