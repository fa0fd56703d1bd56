/*
 * Finds a "/name=value" argument and returns the text after the equals sign.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Foundation.Installer.Bootstrapper.Utilities
{
    internal static class ArgumentParser
    {
        public static string Parse(IEnumerable<string> arguments, string name)
        {
            var prefix = String.Format(CultureInfo.InvariantCulture, "/{0}=", name);

            // Matching ignores case and takes the first hit. No match gives null, and "/Mode="
            // gives an empty string.
            return arguments.FirstOrDefault(x => x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))?.
                Substring(prefix.Length);
        }
    }
}
