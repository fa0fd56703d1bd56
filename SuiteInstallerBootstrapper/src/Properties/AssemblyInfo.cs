using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Suite.Installer.Bootstrapper;

// The class the Burn engine's managed host creates and runs.
[assembly: BootstrapperApplication(typeof(SuiteInstallerApplication))]
