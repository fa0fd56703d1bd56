/*
 * Pairs a collect identifier with the file produced for it. Both are set once in the constructor
 * and exposed read-only.
 */
using System;
using System.IO.Abstractions;

namespace Foundation.Diagnostics.AppDiagnostics
{
    public sealed class AppDiagnosticsReport
    {
        private readonly Guid _collectId;
        private readonly IFileInfo _fileInfo;

        public AppDiagnosticsReport(Guid collectId, IFileInfo fileInfo)
        {
            _collectId = collectId;
            _fileInfo = fileInfo;
        }

        public Guid CollectId => _collectId;
        public IFileInfo FileInfo => _fileInfo;
    }
}
