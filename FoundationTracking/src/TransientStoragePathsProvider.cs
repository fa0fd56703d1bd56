/*
 * Decides where tracking data is written and which directories readers scan, based on whether the
 * process runs elevated. Elevated processes write to the machine-wide common data folder and read
 * both machine and per-user folders, while other processes write and read only the per-user
 * folder.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Foundation.Annotations;
using Foundation.Common.Security;
using Foundation.Sdk;

namespace Foundation.Tracking {
   public sealed class TransientStoragePathsProvider : ITransientStorageReaderPathsProvider, ITransientStorageWriterPathProvider {
      readonly IEnumerable<DirectoryInfo> consumerPaths;
      readonly DirectoryInfo storagePath;

      public TransientStoragePathsProvider(IPathCatalog pathCatalog) {
         Check.NotNull(pathCatalog, nameof(pathCatalog));
         // Both folders share the same relative subpath and differ only in their base data
         // directory.
         var userStorage = new DirectoryInfo(Path.Combine(pathCatalog.ApplicationLocalDataPath, "NLog", "Activity Tracing", "Tracking"));
         var machineStorage = new DirectoryInfo(Path.Combine(pathCatalog.ApplicationCommonDataPath, "NLog", "Activity Tracing", "Tracking"));

         if (IdentityHelper.IsElevated) {
            storagePath = machineStorage;
            // Machine storage comes first, so readers enumerate it before the per-user folder.
            consumerPaths = new[] {machineStorage, userStorage};
         } else {
            storagePath = userStorage;
            consumerPaths = new[] {userStorage}.ToArray();
         }
      }

      public IEnumerable<DirectoryInfo> ConsumerPaths => consumerPaths;

      public DirectoryInfo StoragePath => storagePath;
   }
}
