/*
 * Builds an argument string for icacls from a quoted target path, an optional /inheritance switch
 * and one /grant switch per SID. Grants are keyed by SID, so granting to the same SID again
 * replaces its rights.
 */
using Foundation.Annotations;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Foundation.Common.Extensions;

namespace Foundation.Installer.Common
{
    public class IcaclsCommandLineBuilder
    {
        private readonly string _target;
        private readonly Dictionary<string, string> _grants;
        private string? _inheritance;

        private IcaclsCommandLineBuilder(string target)
        {
            _target = target;
            _grants = new Dictionary<string, string>();
        }

        public static IcaclsCommandLineBuilder Create(string target)
        {
            Check.NotEmpty(target, nameof(target));

            return new IcaclsCommandLineBuilder(target);
        }

        public IcaclsCommandLineBuilder Grant(string sid, params string[]? rights)
        {
            Check.NotEmpty(sid, nameof(sid));
            Check.NotEmpty(rights, nameof(rights));

            // Rights are joined with no separator, e.g. Grant(sid, "(OI)", "(CI)", "F") stores
            // "(OI)(CI)F".
            _grants[sid] = string.Join(string.Empty, rights);

            return this;
        }

        public IcaclsCommandLineBuilder Inheritance(string level)
        {
            _inheritance = Check.NotEmpty(level, nameof(level));

            return this;
        }

        public override string ToString()
        {
            // A trailing backslash is doubled so it does not escape the closing quote, e.g.
            // C:\Dir\ becomes "C:\Dir\\".
            var sb = new StringBuilder("\"" + (_target.EndsWith("\\") ? _target + "\\" : _target) + "\"");
            if (!string.IsNullOrWhiteSpace(_inheritance))
            {
                sb.AppendFormat(CultureInfo.InvariantCulture, " /inheritance:{0}", _inheritance);
            }
            foreach(var (sid, rights) in _grants)
            {
                // The * prefix marks the value as a SID, e.g. " /grant *S-1-1-0:F".
                sb.AppendFormat(CultureInfo.InvariantCulture, " /grant *{0}:{1}", sid, rights);
            }

            return sb.ToString();
        }
    }
}
