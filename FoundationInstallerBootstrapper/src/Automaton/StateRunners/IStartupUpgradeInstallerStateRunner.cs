/*
 * Adds no members. It gives the upgrade startup runner a distinct type.
 */
namespace Foundation.Installer.Bootstrapper.Automaton.StateRunners;

internal interface IStartupUpgradeInstallerStateRunner : IAsyncInstallerStateRunner
{
}
