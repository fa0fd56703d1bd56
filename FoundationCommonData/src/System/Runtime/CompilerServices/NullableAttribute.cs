/*
 * Defines an internal attribute that carries nullability flags as a byte array, built from either
 * one byte or a whole array.
 */
namespace System.Runtime.CompilerServices
{
#pragma warning disable IDE1006 // Naming Styles
	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event
		| AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
		AllowMultiple = false, Inherited = false )]
	internal sealed class NullableAttribute : Attribute
	{
		public readonly byte[] NullableFlags;

		public NullableAttribute( byte e )
		{
			// The single byte is wrapped in a one-element array, so readers always see an array.
			NullableFlags = new byte[] { e };
		}

		public NullableAttribute( byte[] e )
		{
			// The given array reference is kept as is, so later changes to it show through.
			NullableFlags = e;
		}
	}
#pragma warning restore IDE1006 // Naming Styles
}
