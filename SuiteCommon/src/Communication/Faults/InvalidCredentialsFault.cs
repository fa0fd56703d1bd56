/*
 * Empty serializable fault; no data beyond its type is sent.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Faults;

[DataContract]
public class InvalidCredentialsFault : Fault;
