/*
 * Decides whether a path matches the current whitelist entries. IsWhitelisted tries the path as
 * given and, failing that, its symlink target, and it accepts every entry type.
 * IsWhitelistedInsideContainer accepts only Extension entries and resolves no symlinks. Both go
 * through IsWhitelistedInternal, which normalizes the path with LongPathHelper.TrimWin32LongPath
 * and returns true on the first matching entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Calvotor.Abstractions.Whitelist;
using Foundation.Annotations;
using Foundation.Common.IO;

namespace Calvotor.Scanner.Whitelist
{
    internal class WhitelistProvider : IWhitelistProvider
    {
        /// <summary>
        /// Holds every value of WhitelistItemType, so the plain path check considers Path,
        /// Extension and File entries alike.
        /// </summary>
        private static readonly HashSet<WhitelistItemType> PathWhitelistTypes = new HashSet<WhitelistItemType>((WhitelistItemType[]) Enum.GetValues(typeof(WhitelistItemType)));

        private static readonly HashSet<WhitelistItemType> ExtensionWhitelistTypes = new HashSet<WhitelistItemType>(new[]
        {
            WhitelistItemType.Extension
        });

        private static readonly HashSet<char> PathSeparators = new HashSet<char>
        {
            Path.DirectorySeparatorChar,
            Path.AltDirectorySeparatorChar
        };

        private readonly ISymlinkResolver _symlink;

        private readonly IWhitelistContents _whitelistContents;

        public WhitelistProvider(ISymlinkResolver symlink, IWhitelistContents whitelistContents)
        {
            _symlink = Check.NotNull(symlink, nameof(symlink));
            _whitelistContents = Check.NotNull(whitelistContents, nameof(whitelistContents));
        }

        public bool IsWhitelisted([NotEmpty] string path)
        {
            Check.NotEmpty(path, nameof(path));

            // The resolved target is checked only when the path itself does not match and the
            // resolver reports success.
            return IsPathWhitelisted(path) || _symlink.TryResolve(path, out var resolvedPath) && IsPathWhitelisted(resolvedPath);
        }

        public bool IsWhitelistedInsideContainer(string path)
            => IsWhitelistedInternal(path, ExtensionWhitelistTypes);

        private bool IsPathWhitelisted(string path) => IsWhitelistedInternal(path, PathWhitelistTypes);

        private bool IsWhitelistedInternal(string path, HashSet<WhitelistItemType> whitelist)
        {
            path = LongPathHelper.TrimWin32LongPath(path);

            foreach (var item in _whitelistContents.Contents)
            {
                if (!whitelist.Contains(item.Type))
                    continue;

                switch (item.Type)
                {
                    case WhitelistItemType.Path:
                        if (path.StartsWith(item.Pattern, StringComparison.OrdinalIgnoreCase))
                        {
                            // A Path entry matches the folder itself or anything under it, because
                            // the character right after the pattern must be a separator. For
                            // example, the pattern C:\Data matches C:\Data and C:\Data\a.exe but
                            // not C:\Database.
                            if (path.Length == item.Pattern.Length || PathSeparators.Contains(path[item.Pattern.Length]))
                                return true;
                        }

                        break;

                    case WhitelistItemType.Extension:
                        // The pattern is a raw case-insensitive suffix, so "exe" matches both
                        // a.exe and a.fooexe.
                        if (path.EndsWith(item.Pattern, StringComparison.OrdinalIgnoreCase))
                            return true;
                        break;

                    case WhitelistItemType.File:
                        // A File entry must equal the whole path, ignoring case.
                        if (path.Equals(item.Pattern, StringComparison.OrdinalIgnoreCase))
                            return true;

                        break;

                    default:
                        throw new NotImplementedException();
                }
            }

            return false;
        }
    }
}
