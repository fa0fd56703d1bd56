// Stands in for WixSharp's Extensions class (WixSharp is not served): only the members the setup
// custom actions call.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace WixSharp
{
    public static class Extensions
    {
        /// <summary>
        /// The session property while the session is open (immediate actions); in a deferred,
        /// rollback or commit action, the entry of CustomActionData, empty when it has none.
        /// </summary>
        public static string Property(this Session session, string name)
        {
            if (IsActive(session))
            {
                return session[name];
            }

            return session.CustomActionData.TryGetValue(name, out var value) ? value : string.Empty;
        }

        /// <summary>
        /// Writes the Data stream of the Binary table row named binary to file.
        /// </summary>
        public static void SaveBinary(this Session session, string binary, string file)
        {
            using var view = session.Database.OpenView("SELECT `Data` FROM `Binary` WHERE `Name` = ?");
            using var parameters = new Record(binary);
            view.Execute(parameters);
            using var row = view.Fetch()
                ?? throw new InstallerException($"Binary '{binary}' is not in the Binary table");
            using var data = row.GetStream(1);
            using var output = File.Create(file);
            data.CopyTo(output);
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        private static bool IsActive(Session session)
            => !session.GetMode(InstallRunMode.Scheduled)
               && !session.GetMode(InstallRunMode.Rollback)
               && !session.GetMode(InstallRunMode.Commit);
    }
}
