/*
 * Declares an internal factory that creates a disposable file archive from a file name.
 */
namespace Foundation.Diagnostics;

internal interface IFileArchiveFactory
{
    IFileArchive Create(string fileName);
}
