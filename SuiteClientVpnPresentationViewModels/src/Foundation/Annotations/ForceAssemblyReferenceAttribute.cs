#nullable enable
#pragma warning disable 8618

using System;

namespace Foundation.Annotations {
    /// <summary>Forces an assembly reference.</summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple=true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute {
        private readonly Type forcedType;

        /// <summary>Forces a reference to the assembly containing <paramref name="forcedType"/>.</summary>
        public ForceAssemblyReferenceAttribute(Type forcedType) {
            this.forcedType = forcedType;
            // Handing the type to the empty consume method gives it a use in code, which keeps its
            // defining assembly referenced.
            consume(ForcedType);
        }

        /// <summary>Gets the forced type.</summary>
        public Type ForcedType {
            get { return this.forcedType; }
        }

        internal static void consume(Type dummy) { }
    }
}
