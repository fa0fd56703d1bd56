/*
 * Reads BootstrapperApplicationData.xml from the directory of the running assembly and
 * deserializes it into the DTO graph. On the listed read or parse failures it logs the reason and
 * returns an empty graph, so callers never get null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.Xml;
using System.Xml.Serialization;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Metadata.Internal.Dto;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Metadata.Internal;

internal static class BootstrapperApplicationDataLoader
{
    public static BootstrapperApplicationData Load(ILogger logger)
    {
        Check.NotNull(logger, nameof(logger));

        var directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var filePath = Path.Combine(directoryName, "BootstrapperApplicationData.xml");

        var serializer = new XmlSerializer(typeof(BootstrapperApplicationData));

        try
        {
            using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            using var reader = XmlReader.Create(stream);

            return (BootstrapperApplicationData)serializer.Deserialize(reader);
        }
        catch (Exception ex) when (ex is IOException or SecurityException or UnauthorizedAccessException or SerializationException or InvalidOperationException)
        {
            logger.Log($"Failed to load {filePath}: {ex.Message}");

            // The fallback carries Guid.Empty ids, an empty display name and empty package and
            // feature lists.
            return new BootstrapperApplicationData();
        }
    }
}
