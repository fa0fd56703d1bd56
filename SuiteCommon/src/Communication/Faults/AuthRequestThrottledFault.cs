/*
 * Empty serializable fault with no fields; the type itself is the message.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Faults;

[DataContract]
public class AuthRequestThrottledFault : Fault;
