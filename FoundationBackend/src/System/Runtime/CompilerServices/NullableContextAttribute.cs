/*
 * Holds one nullability flag byte for a method, class, struct, delegate or interface; the
 * constructor calls Bootstrap.Initialize first.
 */
using System;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Delegate | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
	internal sealed partial class NullableContextAttribute : Attribute
	{
		public NullableContextAttribute(byte flag)
		{
			ModuleSetup.Bootstrap.Initialize();
			this.Flag = flag;
		}
	}
}
