/*
 * Attribute whose constructor does nothing but call Bootstrap.Initialize.
 */
using System;

namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : Attribute
	{
		public EmbeddedAttribute()
		{
			ModuleSetup.Bootstrap.Initialize();
		}
	}
}
