/*
 * A marker attribute, itself marked Embedded, whose constructor calls the assembly's empty
 * Initialize hook.
 */
using System;

namespace Microsoft.CodeAnalysis
{
	[Embedded]
	internal sealed class EmbeddedAttribute : Attribute
	{
		public EmbeddedAttribute()
		{
			AssemblyServices.AssemblyInitializer.Initialize();
		}
	}
}
