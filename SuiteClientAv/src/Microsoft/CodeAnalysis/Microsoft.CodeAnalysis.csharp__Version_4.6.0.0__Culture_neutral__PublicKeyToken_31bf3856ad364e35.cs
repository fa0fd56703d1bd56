/*
 * Declares internal EmbeddedAttribute, NullableAttribute and NullableContextAttribute types in
 * their standard namespaces, which record nullable annotations on types and members; every
 * constructor here first calls Bootstrap.AssemblyGuard.Initialize.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : Attribute
	{
        public EmbeddedAttribute()
        {
            // Runs the shared hook whenever an instance is built, for example when reflection
            // reads the attribute.
            Bootstrap.AssemblyGuard.Initialize();
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableAttribute : Attribute
	{
        public NullableAttribute(byte e)
        {
            Bootstrap.AssemblyGuard.Initialize();
            // Wraps the single flag in a one-element array so that NullableFlags is an array
            // whichever constructor ran.
            this.NullableFlags = new byte[1] {
				e
			};
		}

		public NullableAttribute(byte[] e)
        {
            Bootstrap.AssemblyGuard.Initialize();
            // Keeps the caller's array reference as is; later changes to that array show through
            // NullableFlags.
            this.NullableFlags = e;
		}
	}
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
	{
		public NullableContextAttribute(byte e)
        {
            Bootstrap.AssemblyGuard.Initialize();
			Flag = e;
		}
	}
}
