/*
 * Looks up installed programs in the Windows uninstall registry keys, matching each entry's
 * DisplayName without regard to case. Both public methods walk the WOW6432Node key and then the
 * native key, checking HKEY_LOCAL_MACHINE before HKEY_CURRENT_USER under each, and stop at the
 * first hit. IsProgramInstalled reports whether any entry matches, and GetInstallLocation returns
 * the matching entry's InstallLocation. Keys that cannot be opened are skipped, and no match gives
 * false or an empty string.
 */
using System;
using Microsoft.Win32;

#nullable enable

namespace Suite.Client.Helpers;

public static class RegistryHelper
{
    public static bool IsProgramInstalled(string programName)
    {
        // The 32-bit registry view is searched first, then the native one; within each,
        // machine-wide entries come before per-user ones.
        foreach (var subkey in new[]
                 {
                     @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                     @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                 })
        {
            using var local = Registry.LocalMachine.OpenSubKey(subkey);

            if (local is not null)
            {
                if (ContainsProgram(local, programName))
                {
                    return true;
                }
            }

            using var user = Registry.CurrentUser.OpenSubKey(subkey);

            if (user is not null)
            {
                if (ContainsProgram(user, programName))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static string GetInstallLocation(string programName)
    {
        foreach (var subkey in new[]
                 {
                     @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                     @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
                 })
        {
            using var local = Registry.LocalMachine.OpenSubKey(subkey);

            if (local is not null)
            {
                var localLocation = FindInstallLocation(local, programName);

                // An empty result does not end the search, so a matching entry without
                // InstallLocation falls through to the next hive or key.
                if (!string.IsNullOrEmpty(localLocation))
                {
                    return localLocation;
                }
            }

            using var user = Registry.CurrentUser.OpenSubKey(subkey);

            if (user is not null)
            {
                var userLocation = FindInstallLocation(user, programName);

                if (!string.IsNullOrEmpty(userLocation))
                {
                    return userLocation;
                }
            }
        }

        return string.Empty;
    }

    private static bool ContainsProgram(RegistryKey key, string programName)
    {
        // Subkey names are arbitrary identifiers, so every entry is opened and its DisplayName
        // compared; entries without a string DisplayName never match.
        foreach (var subKeyName in key.GetSubKeyNames())
        {
            using var subKey = key.OpenSubKey(subKeyName);

            if (subKey is not null)
            {
                var displayName = subKey.GetValue("DisplayName") as string;

                if (displayName is not null && displayName.Equals(programName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }

        return false;
    }

    private static string FindInstallLocation(RegistryKey key, string programName)
    {
        foreach (var subKeyName in key.GetSubKeyNames())
        {
            using var subKey = key.OpenSubKey(subKeyName);

            if (subKey is not null)
            {
                var displayName = subKey.GetValue("DisplayName") as string;

                if (displayName is not null && displayName.Equals(programName, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first matching entry in this key is used, and a missing or
                    // non-string InstallLocation becomes an empty string.
                    return subKey.GetValue("InstallLocation") as string ?? string.Empty;
                }
            }
        }

        return string.Empty;
    }
}
