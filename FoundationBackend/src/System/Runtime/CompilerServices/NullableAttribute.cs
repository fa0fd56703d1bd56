/*
 * Stores nullability flags as a byte array, once per target and not inherited; each constructor
 * calls Bootstrap.Initialize first.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableAttribute : Attribute
	{
		public NullableAttribute(byte flag)
		{
			ModuleSetup.Bootstrap.Initialize();
			this.NullableFlags = new byte[]
			{
				flag
			};
		}

		/// <summary>
		/// Keeps the caller's array itself, so later changes to it show through NullableFlags.
		/// </summary>
		public NullableAttribute(byte[] flags)
		{
			ModuleSetup.Bootstrap.Initialize();
			this.NullableFlags = flags;
		}
	}
}
