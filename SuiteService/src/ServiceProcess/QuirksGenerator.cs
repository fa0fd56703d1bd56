/*
 * Copies quirks files found beside the executing assembly into a public per-machine folder and
 * undoes that on Dispose. Run backs up any existing target file before copying and records each
 * file it writes. Dispose either deletes the whole folder, if Run created it, or restores each
 * recorded file from its backup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using NLog;

namespace Suite.Service.ServiceProcess
{
    public sealed class QuirksGenerator : IDisposable
    {
        /// <summary>
        /// Resolves to Users\Public\AppData\Local\Orion on the system drive, for example
        /// C:\Users\Public\AppData\Local\Orion.
        /// </summary>
        private static readonly string QuirksDirectoryPath = Path.Combine(
            Path.GetPathRoot(Environment.SystemDirectory),
            "Users", "Public", "AppData", "Local", "Orion");

        private readonly List<string> _createdFiles = new List<string>();
        private bool _isDirCreated;

        private static string GetBackupFilename(string filename) => filename + ".bak";

        private static void MakeBackup(string filename)
        {
            var backupFilename = GetBackupFilename(filename);
            // An older backup is deleted first because File.Move throws when the destination
            // already exists.
            if (File.Exists(backupFilename))
                File.Delete(backupFilename);

            if (File.Exists(filename))
                File.Move(filename, backupFilename);
        }

        private static void RestoreBackup(string filename)
        {
            if (File.Exists(filename))
                File.Delete(filename);

            var backupFilename = GetBackupFilename(filename);
            if (File.Exists(backupFilename))
                File.Move(backupFilename, filename);
        }

        public void Run()
        {
            var files = Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Constants.QuirksFilesMask, SearchOption.TopDirectoryOnly);
            if (files.Length == 0)
                return;

            if (!Directory.Exists(QuirksDirectoryPath))
            {
                Directory.CreateDirectory(QuirksDirectoryPath);
                _isDirCreated = true;
            }

            foreach (var file in files)
            {
                // The last extension is dropped, so a source named settings.ini.quirk would be
                // written as settings.ini.
                var outputFile = Path.Combine(QuirksDirectoryPath, Path.GetFileNameWithoutExtension(file));

                MakeBackup(outputFile);

                File.Copy(file, outputFile);

                _createdFiles.Add(outputFile);
            }
        }

        #region IDisposable

        public void Dispose()
        {
            // When Run created the folder it is removed recursively, including anything else
            // placed there since.
            if (_isDirCreated)
            {
                if (Directory.Exists(QuirksDirectoryPath))
                    Directory.Delete(QuirksDirectoryPath, true);
            }
            else
            {
                foreach (var createdFile in _createdFiles)
                {
                    RestoreBackup(createdFile);
                }
            }

            // Clearing matters: restoring again would delete each restored file, since it exists
            // and its backup is gone.
            _createdFiles.Clear();
        }

        #endregion
    }
}
