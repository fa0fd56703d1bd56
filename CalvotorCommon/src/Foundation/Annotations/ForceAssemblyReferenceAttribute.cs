using System;

namespace Foundation.Annotations
{
    // This attribute forces the assembly to count it as a direct dependency and therefore is
    // included.
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            ForcedType = forcedType;
            // Passing the type to an empty method gives the constructor a real use of it, so the
            // referenced assembly counts as a direct dependency.
            Consume(ForcedType);
        }

        public Type ForcedType { get; }

        /// <summary>
        /// Empty on purpose; only the call matters, not any work done here.
        /// </summary>
        internal static void Consume(Type dummy)
        {
        }
    }
}
