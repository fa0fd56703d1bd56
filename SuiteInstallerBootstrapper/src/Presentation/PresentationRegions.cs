/*
 * Declares two named navigation regions, Main and ModalOverlay, as shared static instances.
 */
using Foundation.Sdk.Presentation.ViewModels.Navigation;

namespace Suite.Installer.Bootstrapper.Presentation
{
    internal static class PresentationRegions
    {
        public static readonly Region Main = new Region("Main");
        public static readonly Region ModalOverlay = new Region("ModalOverlay");
    }
}
