using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;

using NLog;

namespace Suite.Installer.Cleanup.Service
{
    /// <summary>
    /// Stops the product watchdog by running its own executable with a time-based token argument.
    /// </summary>
    internal sealed class WatchDogService : IWatchDogService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly IFileSystem _fileSystem;
        private readonly string _watchDogServicePrefix = "[WatchDogService] ";

        private enum LogSeverity
        {
            Error,
            Warning,
            Info
        }

        public WatchDogService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public void StopWatchDogService()
        {
            StopWatchDog();
        }

        private void StopWatchDog()
        {
            LogInfo(
                $"Executing Stop Watchdog Action");
            try
            {
                string avDirectoryPath = string.Empty;
                // Without an installed versioned service and its folder, nothing is started and
                // the method returns quietly.
                if (!TryGetInstallationPath(out avDirectoryPath))
                {
                    return;
                }

                LogInfo($"UltraAvApp directory path: ${avDirectoryPath}");
                var aWatchDogEXEPath = Path.Combine(avDirectoryPath, "bin", "avwatchdog.exe");

                LogInfo($"avwatchdog.exe path: ${aWatchDogEXEPath}");
                if (File.Exists(aWatchDogEXEPath))
                {
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = aWatchDogEXEPath,
                        Arguments = GenerateToken(),
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    // Process.Start can return null, hence the null-conditional wait; the wait has
                    // no timeout and blocks until the watchdog exits.
                    using (var process = Process.Start(startInfo))
                    {
                        process?.WaitForExit();
                        LogInfo($"AuWatchDogService stopped successfully.");
                        return;
                    }
                }

                LogWarning($"avwatchdog.exe not found at: {aWatchDogEXEPath}");
            }
            catch (Exception ex)
            {
                // Every failure is only logged, so a watchdog that cannot be stopped never aborts
                // the cleanup.
                LogError($"Exception in Executing Stop Watchdog Action {ex}");
            }
        }

        /// <summary>
        /// Builds a 32-byte token, IV followed by one AES-CBC block, written as 64 lowercase hex
        /// characters.
        /// </summary>
        private string GenerateToken()
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes("YOUR_16_CHAR_KEY");

            // The seconds value is reversed to big-endian so the byte order in the block does not
            // depend on the host.
            byte[] unixTime = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(unixTime);
            }
            byte randomByte = 8;
            // The block is the 8-byte timestamp followed by 8 filler bytes, exactly one 16-byte
            // AES block, so no padding is needed.
            byte[] plainBlock = new byte[16];

            Array.Copy(unixTime, plainBlock, 8);
            for (int i = 8; i < 16; ++i)
            {
                plainBlock[i] = randomByte;
            }

            using (var aes = Aes.Create())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.None;
                aes.Key = keyBytes;
                // A fresh IV per call means two tokens for the same second still differ; the IV is
                // sent in front of the ciphertext.
                aes.GenerateIV();

                using (var encryptor = aes.CreateEncryptor())
                {
                    byte[] encryptedBlock = encryptor.TransformFinalBlock(plainBlock, 0, 16);
                    byte[] token = new byte[16 + 16];

                    // Append the IV and then the encrypted buffer in sequence.
                    Array.Copy(aes.IV, 0, token, 0, 16);
                    Array.Copy(encryptedBlock, 0, token, 16, 16);

                    return BitConverter.ToString(token).Replace("-", string.Empty).ToLowerInvariant();
                }
            }
        }

        /// <summary>
        /// Finds the folder from the version in the first service whose name contains the marker,
        /// e.g. a service carrying "1.2.3" maps to Program Files\UltraAvApp\1.2.3.
        /// </summary>
        private bool TryGetInstallationPath(out string directoryPath)
        {
            directoryPath = string.Empty;
            var versionedServiceName = string.Empty;

            var admsSourceServiceName = ServiceController
                .GetServices()
                .Where(x => x.ServiceName.Contains("UltraAV.Service"))
                .Select(x => x.ServiceName)
                .FirstOrDefault();

            if (admsSourceServiceName != null && Utils.IsVersionedService(admsSourceServiceName))
            {
                versionedServiceName = GetVersion(admsSourceServiceName);
            }
            else
            {
                LogWarning("Failed to find UltraAV.Service.");
                return false;
            }

            directoryPath = Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.ProgramFiles), "UltraAvApp", versionedServiceName);

            if (_fileSystem.Directory.Exists(directoryPath))
            {
                LogInfo($"Found UltraAvApp installation path: {directoryPath}");
                return true;
            }

            LogWarning("Failed to find UltraAvApp installation path");
            return false;
        }

        private string GetVersion(string serviceName)
        {
            // Only the first three-part dotted number is taken; a name without one yields an empty
            // string.
            Match match = Regex.Match(serviceName, @"(\d+\.\d+\.\d+)");
            if (match.Success)
            {
                return match.Value;
            }
            return string.Empty;
        }

        private void LogError(string message) => Log(LogSeverity.Error, message);
        private void LogInfo(string message) => Log(LogSeverity.Info, message);
        private void LogWarning(string message) => Log(LogSeverity.Warning, message);

        private void Log(LogSeverity severity, string message)
        {
            switch (severity)
            {
                case LogSeverity.Error:
                    Logger.Error(_watchDogServicePrefix + message);
                    break;

                case LogSeverity.Warning:
                    Logger.Warn(_watchDogServicePrefix + message);
                    break;

                default:
                    Logger.Info(_watchDogServicePrefix + message);
                    break;
            }
        }
    }
}
