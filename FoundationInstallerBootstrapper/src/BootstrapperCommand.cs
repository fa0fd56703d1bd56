/*
 * Exposes the bootstrapper's launch command through the IBootstrapperCommand interface. The
 * command object is taken once in the constructor, and every property reads from that stored
 * object.
 */
using System;
using BootstrapperApplication = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication;
using Command = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Command;
using JetBrains.Annotations;

namespace Foundation.Installer.Bootstrapper;

/// <summary>
/// As a record, its generated equality compares the stored command, and its generated ToString
/// lists the public property values, which is what the command logging service prints.
/// </summary>
internal sealed record BootstrapperCommand : IBootstrapperCommand
{
    private readonly Command _command;

    public BootstrapperCommand([NotNull] BootstrapperApplication bootstrapper)
    {
        Foundation.Annotations.Check.NotNull(bootstrapper, nameof(bootstrapper));
        this._command = bootstrapper.Command;
    }

    public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LaunchAction Action => this._command.Action;

    public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Display Display => this._command.Display;

    public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Restart Restart => this._command.Restart;

    public string LayoutDirectory => this._command.LayoutDirectory;

    public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ResumeType Resume => this._command.Resume;

    public IntPtr SplashScreen => this._command.SplashScreen;

    public Microsoft.Tools.WindowsInstallerXml.Bootstrapper.RelationType Relation => this._command.Relation;

    public bool PassThrough => this._command.Passthrough;

    /// <summary>
    /// Returns whatever array the command produces; this wrapper neither copies nor filters it.
    /// </summary>
    public string[] GetCommandLineArgs() => this._command.GetCommandLineArgs();
}
