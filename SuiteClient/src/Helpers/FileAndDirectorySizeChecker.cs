/*
 * Turns a file or directory path into a readable size string such as "1.5 GB". A file's length is
 * read directly, while a directory's size is the sum of every file beneath it. Both go through
 * FormatSize. A missing path or a caught IO error gives an empty string.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Foundation.Annotations;

#nullable enable

namespace Suite.Client.Helpers;

public static class FileAndDirectorySizeChecker
{
    private static readonly string[] Units = {"B", "kB", "MB", "GB", "TB", "PB"};

    public static async Task<string> GetSizeAsync(IFileSystem fileSystem, string path)
    {
        Check.NotNull(fileSystem);

        try
        {
            if (fileSystem.File.Exists(path))
            {
                return FormatSize(fileSystem.FileInfo.FromFileName(path).Length);
            }

            if (fileSystem.Directory.Exists(path))
            {
                // The recursive walk over all subdirectories runs on a thread-pool task because it
                // can take long on large trees.
                var size = await Task.Run(() => fileSystem.Directory
                        .EnumerateFiles(path, "*.*", SearchOption.AllDirectories)
                        .Sum(file => fileSystem.FileInfo.FromFileName(file).Length))
                    .ConfigureAwait(false);

                return FormatSize(size);
            }
        }
        catch (Exception ex) when (ex is FileNotFoundException 
                                       or DirectoryNotFoundException
                                       or UnauthorizedAccessException 
                                       or PathTooLongException)
        {
            return string.Empty;
        }

        return string.Empty;
    }

    private static string FormatSize(long length)
    {
        var sign = Math.Sign(length);
        length *= sign;

        var size = (double)length;
        var order = 0;

        // Each pass divides by 1024 and moves to the next unit, and size keeps only the last
        // fractional division. For example, 1610612736 bytes gives 1572864, 1536, then 1.5 at
        // order 3.
        while (length >= 1024L && order < Units.Length)
        {
            size = length / 1024d;
            length /= 1024L;
            order++;
        }

        // Bytes, kB and MB are floored to whole numbers, so 1536 bytes becomes "1 kB"; GB and
        // above keep up to two decimals.
        if (order <= 2)
        {
            size = Math.Floor(size);
        }

        return (sign * size)
                   .ToString("0.##", CultureInfo.InvariantCulture) + " "
               + Units[order];
    }
}
