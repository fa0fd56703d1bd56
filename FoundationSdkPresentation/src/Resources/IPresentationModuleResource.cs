/*
 * A module resource that also supplies a WPF ResourceDictionary for the presentation layer.
 */
using System.Windows;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk.Presentation.Resources
{
	public interface IPresentationModuleResource : IModuleResource
	{
		ResourceDictionary ResourceDictionary { get; }
	}
}
