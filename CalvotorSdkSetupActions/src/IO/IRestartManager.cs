using System;
using System.Collections.Generic;

namespace Calvotor.Sdk.Setup.Actions.IO
{
    /// <summary>
    /// Finds the processes that hold a file, or the files of a folder, open.
    /// </summary>
    public interface IRestartManager
    {
        ICollection<System.Diagnostics.Process> GetWhoIsLockingFile(string file);

        ICollection<(string File, ICollection<System.Diagnostics.Process> Processes)> GetWhoIsLockingFolder(string folder, out ICollection<(string Path, Exception Error)> errors);
    }
}
