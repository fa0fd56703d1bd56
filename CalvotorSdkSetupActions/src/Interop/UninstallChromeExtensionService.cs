namespace Calvotor.Sdk.Setup.Actions.Interop
{
    public static class UninstallChromeExtensionService
    {
        /// <summary>
        /// Removes conflicting web extension drivers
        /// </summary>
        public static bool UninstallWebExtension()
        {
            // Returns the native result unchanged and never throws.
            return NativeMethods.UninstallWebExtension();
        }
    }
}
