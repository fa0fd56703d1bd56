/*
 * Three gatherers add files to a diagnostics backup. The log gatherer yields every file found
 * directly in a subfolder of the machine-wide application data log folder, and each entry carries
 * the same label string. The binary gatherer points its base class at the engine installation
 * directory and supplies the result file name and scope it needs. The description gatherer writes
 * a caller-set text as one UTF-8 line into a file created in the backup, then returns an entry for
 * that file.
 */
using System;
using System.IO.Abstractions;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.CompilerServices;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Foundation;
using Suite.Identity;
using Foundation.Common;
using Foundation.Common.Extensions;
using System.ComponentModel;
using Calvotor.Aura.Common.Services;
using Foundation.Annotations;
using Foundation.ErrorTracking;
using Foundation.Diagnostics;
using Foundation.Diagnostics.Backup;

namespace Suite.Diagnostics.LogsGatherers
{
	class WebExtensionLogFilesGatherer : Foundation.Diagnostics.LogsGatherers.LogFilesGathererBase
	{
        // Methods
        public WebExtensionLogFilesGatherer(IFileSystem fileSystem) : base(fileSystem)
        {
        }
        
        protected override async IAsyncEnumerable<FileGathererEntry> CollectAsyncCore(
            IDiagnosticsBackup backup, 
            [EnumeratorCancellation] CancellationToken token)
        {
            // An async iterator with no await draws a compiler warning, so this await is there to
            // give it one. It completes at once, and the body runs on the caller's first
            // MoveNextAsync.
            await Task.CompletedTask.ConfigureAwait(false);

            string path = Path.Combine(LogFolderPath(),
                SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(unchecked(-149681199 + -745004691) ^ -894689132));

            // If the folder is missing, the sequence ends empty rather than letting EnumerateFiles
            // throw.
            if (!this.FileSystem.Directory.Exists(path))
            {
                yield break;
            }

            // Only files at the top level of the folder are listed, and subfolders are not
            // searched.
            foreach (string current in this.FileSystem.Directory.EnumerateFiles(path))
            {
                yield return new FileGathererEntry(this.FileSystem.FileInfo.FromFileName(current),
                    SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1973702406 ^ 1973698888));
            }
        }

        private static string LogFolderPath()
        {
            // CommonApplicationData is the per-machine folder, not a per-user one, so every user's
            // run reads the same logs.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1062649365 ^ 1062647001));
        }
    }
}

namespace Suite.Diagnostics.Gatherers
{
    internal sealed class TelmeToBinaryGatherer : Foundation.Diagnostics.Gatherers.FileBinaryGathererBase
    {
        private readonly IEngineInstallationPathProvider _engineInstallationPathProvider;

        // Methods
        public TelmeToBinaryGatherer(IFileSystem fileSystem, IEngineInstallationPathProvider engineInstallationPathProvider) : base(fileSystem)
        {
            // Assert
            Check.NotNull<IEngineInstallationPathProvider>(engineInstallationPathProvider, SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(~-435094095 ^ 435095714));
            this._engineInstallationPathProvider = engineInstallationPathProvider;
        }
        
        protected override IDirectoryInfo Directory
        {
            get
            {
                // The installation path is fetched again on each read rather than cached. A
                // changed path is therefore picked up the next time Directory is read.
                return base.FileSystem.DirectoryInfo.FromDirectoryName(this._engineInstallationPathProvider.GetInstallationPath());
            }
        }

        protected override string DiagnosticsResultFileName
        {
            get
            {
                return SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-2143584693 >> 3 ^ -267950875);
            }
        }

        protected override string Scope
        {
            get
            {
                return SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(1312136649 ^ 1312134787);
            }
        }
    }
    
    internal class DescriptionGatherer: Foundation.Diagnostics.Gatherers.FileGathererBase, IDescriptionGatherer, IFilesGatherer
    {
        // Fields
        private string _description;
        
        // Methods
        public DescriptionGatherer(IFileSystem fileSystem) : base(fileSystem)
        {
            // Starting empty means an unset description yields a file that holds only a line
            // terminator.
            this._description = string.Empty;
        }
        
        public string Description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }

        protected override string DiagnosticsResultFileName
        {
            get
            {
                return SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1478459955 ^ -1478461793);
            }
        }
        
        protected override async Task<FileGathererEntry> CollectAsyncCore(IDiagnosticsBackup backup,
            CancellationToken token)
        {
            FileGathererEntry fileGathererEntry;
            // The base class builds the target file's location from the backup and the result file
            // name.
            IFileInfo fileInfo = base.GenerateFileInfo(backup, this.DiagnosticsResultFileName);
            using (Stream stream = fileInfo.CreateAsyncWrite())
            {
                // Encoding.UTF8 writes a byte-order mark first. The writer is disposed before the
                // stream, which flushes its 4096-character buffer, so the file is complete before
                // the entry is returned.
                using (StreamWriter streamWriter = new StreamWriter(stream, Encoding.UTF8, 4096))
                {
                    await streamWriter.WriteLineAsync(this.Description).ConfigureAwait(false);
                    // Unlike the log gatherer's entries, this one gets an empty second argument.
                    fileGathererEntry = new FileGathererEntry(fileInfo, string.Empty);
                }
            }
            return fileGathererEntry;
        }
    }
}
