/*
 * Looks up per-user folders in the Windows registry by security identifier. The local app-data
 * path comes from the user's Explorer Shell Folders key under HKEY_USERS. The temp path is read
 * unexpanded from the user's Environment key, and %USERPROFILE% in it is replaced by the profile
 * path found under the machine's ProfileList, so that lookup must succeed first. Each method
 * returns false with an empty string when any key or value is missing.
 */
using System;
using Microsoft.Win32;

namespace Foundation.Diagnostics;

/// <summary>
/// The default implementation of the <see cref="IUserPathCatalog"/> interface.
/// </summary>
internal sealed class UserPathCatalog
    : IUserPathCatalog
{
    /// <inheritdoc />
    public bool TryGetAppLocalDataPath(string sid, out string path)
    {
        // The sid is joined straight into the subkey path, so a sid whose hive is not loaded under
        // HKEY_USERS yields null and the method returns false.
        using var shellFolderKey = Registry.Users.OpenSubKey(sid + @"\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
        if (shellFolderKey is not null)
        {
            var value = shellFolderKey.GetValue("Local AppData");
            if (value is not null)
            {
                path = (string)value;
                return true;
            }
        }

        // Set path
        path = string.Empty;

        // We failed
        return false;
    }

    /// <inheritdoc />
    public bool TryGetTempPath(string sid, out string path)
    {
        if (TryGetUserLocalAppDataKeyName(sid, out var userKeyName))
        {
            using (var localAppDataKey = Registry.Users.OpenSubKey(sid))
            {
                if (localAppDataKey is not null)
                {
                    using var envKey = localAppDataKey.OpenSubKey(@"Environment");
                    if (envKey is not null)
                    {
                        // DoNotExpandEnvironmentNames keeps %USERPROFILE% literal, so it becomes
                        // the target user's profile path rather than the caller's. For example,
                        // %USERPROFILE%\AppData\Local\Temp becomes
                        // <ProfileImagePath>\AppData\Local\Temp, and only that exact casing is
                        // replaced.
                        var value = envKey.GetValue("TEMP", default, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        if (value is not null)
                        {
                            var strValue = (string)value;
                            path = strValue.Replace(@"%USERPROFILE%", userKeyName);
                            return true;
                        }
                    }
                }
            }
        }

        // Set path
        path = string.Empty;

        // We failed
        return false;
    }

    private static bool TryGetUserLocalAppDataKeyName(string sid, out string name)
    {
        using (var profileListKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList"))
        {
            if (profileListKey is not null)
            {
                using var userKey = profileListKey.OpenSubKey(sid);
                if (userKey is not null)
                {
                    var value = userKey.GetValue("ProfileImagePath");
                    if (value is not null)
                    {
                        name = (string)value;
                        return true;
                    }
                }
            }

            // Set name
            name = string.Empty;

        }

        // We failed
        return false;
    }
}
