/*
 * Computes a file's MD5 as an uppercase hex string without separators. An empty path or a missing
 * file gives an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Foundation.Installer.Bootstrapper.Utilities
{
    public static class CryptoHash
    {
        public static string GetMD5HashStringFromFile(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return string.Empty;
            }

            using MD5 md5 = MD5.Create();
            using FileStream fileStream = File.OpenRead(fileName);
            var hash = md5.ComputeHash(fileStream);

            // BitConverter yields pairs such as "0A-1F", and removing the dashes gives "0A1F".
            return BitConverter.ToString(hash).Replace("-", String.Empty);
        }
    }
}
