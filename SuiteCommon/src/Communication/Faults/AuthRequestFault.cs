/*
 * Empty serializable fault; only its type distinguishes it from others.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Faults;

[DataContract]
public class AuthRequestFault : Fault;
