/*
 * Builds HTTPS URIs by joining strings: one with a fixed download path layout, one from any list
 * of path parts. No part is escaped, so a slash inside a part adds path segments.
 */
using System;

namespace Backend.UserApi.RemoteFiles
{
    internal static class PathHelper
    {
        public static Uri CreateRemoteFileUri(string carrierId, string server, string fileName, string fileHash)
        {
            return new Uri("https://" 
                + server 
                + "/api/cust/files/" 
                + carrierId 
                + "/download/" 
                + fileName 
                + "/" 
                + fileHash);
        }

        public static Uri CreateRemoteUri(string server, params string[] parts)
        {
            return new Uri("https://" 
                + server 
                + "/" 
                + string.Join("/", parts));
        }
    }
}
