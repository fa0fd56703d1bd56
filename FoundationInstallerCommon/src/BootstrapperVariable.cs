/*
 * Immutable record that pairs a bootstrapper variable name with an MSI-side name. The one-argument
 * constructor uses the same name for both.
 */
namespace Foundation.Installer.Common
{
    public sealed record BootstrapperVariable
    {
        public BootstrapperVariable(string bootstrapperName, string msiName)
        {
            this.BootstrapperName = bootstrapperName;
            this.MsiName = msiName;
        }

        public BootstrapperVariable(string bootstrapperName) : this(bootstrapperName, bootstrapperName)
        {
        }

        public string BootstrapperName { get; }

        public string MsiName { get; }
    }
}
