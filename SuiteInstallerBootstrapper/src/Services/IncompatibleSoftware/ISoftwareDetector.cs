using Foundation.Common.Products;

namespace Suite.Installer.Bootstrapper.Services.IncompatibleSoftware
{
    /// <summary>
    /// Recognizes one incompatible product among the installed ones.
    /// </summary>
    internal interface ISoftwareDetector
    {
        bool TryDetectSoftware(Product product, out SoftwareInfo softwareInfo);
    }
}
