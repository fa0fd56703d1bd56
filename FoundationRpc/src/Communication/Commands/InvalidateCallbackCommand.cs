using System;
using System.Runtime.Serialization;

namespace Foundation.Rpc.Communication.Commands
{
    /// <summary>
    /// Asks the service to send the caller the current state of one callback type.
    /// </summary>
    [DataContract]
    public sealed class InvalidateCallbackCommand : Command
    {
        /// <summary>
        /// The callback type travels by its assembly-qualified name, which the serializer can
        /// carry; both sides load the same contract assemblies.
        /// </summary>
        [DataMember]
        private string _callbackTypeName;

        public Type CallbackType
        {
            get => Type.GetType(_callbackTypeName, true);
            init => _callbackTypeName = value.AssemblyQualifiedName;
        }
    }
}
