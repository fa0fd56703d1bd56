/*
 * Empty serializable query; no parameters travel with it.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class IsServiceQuirksEnabledQuery : Query;
