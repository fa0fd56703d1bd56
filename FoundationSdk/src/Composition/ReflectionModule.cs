/*
 * Public entry point wrapping the reflection-based composition component for a *.dll search
 * pattern and part name.
 */
using Foundation.Composition;

namespace Foundation.Sdk.Composition
{
	public static class ReflectionModule
	{
		public static ICompositionComponent All(string assemblySearchPattern, string partName)
		{
			return new ReflectionCompositionComponent(assemblySearchPattern, partName);
		}
	}
}
