/*
 * Empty serializable fault, not sealed; its type alone identifies the error.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Faults;

[DataContract]
public class AccountLockedFault : Fault;
