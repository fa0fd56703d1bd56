/*
 * Empty serializable fault with no fields; only its type identifies it.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Faults;

[DataContract]
public class UnauthorizedCallerFault : Fault;
