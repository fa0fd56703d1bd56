using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.Sdk
{
    /// <summary>
    /// The arguments a process was started with, as given; a second instance hands them to the
    /// first one.
    /// </summary>
    [DataContract]
    public sealed class RawCommandLine
    {
        [DataMember(Name = "Arguments")]
        private readonly string[] _arguments;

        public RawCommandLine(IEnumerable<string> arguments)
        {
            _arguments = Check.NotNull(arguments, nameof(arguments)).ToArray();
        }

        public IReadOnlyList<string> Arguments => _arguments;

        public override string ToString() => string.Join(" ", _arguments);
    }
}
