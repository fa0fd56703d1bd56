using System.Text.RegularExpressions;
using Foundation.Annotations;

namespace Foundation.Common.Shell
{
    /// <summary>
    /// Fills the placeholders of a shell command template.
    /// </summary>
    public static class CommandLineParameters
    {
        private static readonly Regex FirstArgument = new Regex("%[1lL]", RegexOptions.Compiled);

        /// <summary>
        /// Puts the value in place of %1 (or %L), quoted when it has spaces and the template does
        /// not quote it; a template without a placeholder gets the value at its end.
        /// </summary>
        public static string Substitute(string arguments, string value)
        {
            Check.NotNull(value, nameof(value));

            arguments ??= string.Empty;
            var quoted = value.IndexOf(' ') >= 0 ? "\"" + value + "\"" : value;
            if (!FirstArgument.IsMatch(arguments))
            {
                return arguments.Length == 0 ? quoted : arguments + " " + quoted;
            }

            return FirstArgument.Replace(arguments, match =>
            {
                var start = match.Index;
                var alreadyQuoted = start > 0 && arguments[start - 1] == '"';
                return alreadyQuoted ? value : quoted;
            });
        }
    }
}
