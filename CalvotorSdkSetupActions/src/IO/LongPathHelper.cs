/*
 * Deletes a folder tree through the native DeleteFile and RemoveDirectory calls, giving each path
 * the \\?\ prefix so that paths past the classic length limit can be handled. The walk continues
 * past failures. Every failed file or folder is logged and its Win32Exception collected, and
 * DeleteFolder throws them together as one AggregateException at the end.
 */
using Calvotor.Sdk.Setup.Actions.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Abstractions;
using System.Runtime.InteropServices;

namespace Calvotor.Sdk.Setup.Actions.IO
{
    internal class LongPathHelper : ILongPathHelper
    {
        private const string LongPathPrefix = @"\\?\";

        private readonly IFileSystem _fileSystem;
        private readonly ILogger _logger;

        public LongPathHelper(IFileSystem fileSystem, ILogger logger)
        {
            _fileSystem = fileSystem;
            _logger = logger;
        }

        public void DeleteFolder(string path)
        {
            var exceptions = new List<Exception>();
            DeleteFolderInternal(path, exceptions);
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// The prefix is added only once, so a path that already has it is returned unchanged.
        /// </summary>
        private static string GetLongPath(string path)
        {
            if (!path.StartsWith(LongPathPrefix))
            {
                return LongPathPrefix + path;
            }

            return path;
        }

        private void DeleteFolderInternal(string path, List<Exception> exceptions)
        {
            // A missing folder counts as success, so deleting an absent tree throws nothing.
            if (!_fileSystem.Directory.Exists(path))
            {
                return;
            }

            foreach (var file in _fileSystem.Directory.EnumerateFiles(path))
            {
                if (!NativeMethods.DeleteFile(GetLongPath(file)))
                {
                    var win32Error = Marshal.GetLastWin32Error();
                    var exception = new Win32Exception(win32Error);
                    _logger.Log("Failed to remove file {0}. Error: {1} ({2}). Path: {3}", file, win32Error, exception.Message, file);
                    exceptions.Add(exception);
                }
                else
                {
                    _logger.Log("Removed file {0}", file);
                }
            }

            foreach (var childPath in _fileSystem.Directory.EnumerateDirectories(path))
            {
                DeleteFolderInternal(childPath, exceptions);
            }

            // This runs even when a child failed; the folder is then still non-empty and its
            // removal fails too, so one locked file yields two collected errors.
            if (!NativeMethods.RemoveDirectory(GetLongPath(path)))
            {
                var win32Error = Marshal.GetLastWin32Error();
                var exception = new Win32Exception(win32Error);
                _logger.Log("Failed to remove folder {0}. Error: {1} ({2}). Path: {3}", path, win32Error, exception.Message, path);
                exceptions.Add(exception);
            }
            else
            {
                _logger.Log("Removed folder {0}", path);
            }
        }
    }
}
