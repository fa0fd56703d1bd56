/*
 * Empty serializable fault, open to subclassing; the type carries the meaning.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Faults;

[DataContract]
public class SessionTokensFault : Fault;
