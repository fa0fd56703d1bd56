/*
 * Supplies new, empty PresentationModuleResource instances with no tracked child resources.
 */
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Sdk.Presentation.Resources
{
    public sealed class PresentationModuleResourceFactory : IModuleResourceFactory
    {
        public IModuleResource CreateEmpty()
        {
            return new PresentationModuleResource();
        }
    }
}
