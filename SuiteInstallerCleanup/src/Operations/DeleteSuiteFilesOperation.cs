/*
 * Deletes the suite's installed files and shortcuts by passing paths to RemovePath from
 * DeletePathOperationBase. The paths are the DaldaTroApp folder under Program Files, the same
 * folder under Program Files (x86) on a 64-bit OS, the all-users desktop shortcut DaldaTro.lnk and
 * the all-users Start Menu folder Programs\DaldaTro.
 */
using System;
using Foundation.Annotations;
using Suite.Installer.Cleanup.FileSystem;
using Suite.Installer.Cleanup.Reboot;
using Foundation.Logging;
using System.IO;


namespace Suite.Installer.Cleanup.Operations
{
    internal sealed class DeleteSuiteFilesOperation : DeletePathOperationBase
    {
        public DeleteSuiteFilesOperation(IPathRemover pathRemover, IPathRemoveOnStartupScheduler removeScheduler, IRebootScheduler rebootScheduler)
            : base(pathRemover, removeScheduler, rebootScheduler)
        {
        }

        protected override void ExecuteCore()
        {
            string commonName = "DaldaTroApp";
            RemovePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), commonName));

            // In a 32-bit process on 64-bit Windows, SpecialFolder.ProgramFiles already resolves
            // to the x86 folder, so both calls can name the same path.
            if (System.Environment.Is64BitOperatingSystem)
            {
                RemovePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), commonName));
            }
            RemovePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "DaldaTro.lnk"));
            RemovePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu), "Programs", "DaldaTro"));
        }
    }
}
