/*
 * Empty serializable query with no parameters; the type is the request.
 */
using System.Runtime.Serialization;

using Foundation.Rpc;

namespace Suite.Common.Communication.Queries;

[DataContract]
public sealed class InstallationInfoQuery : Query;
