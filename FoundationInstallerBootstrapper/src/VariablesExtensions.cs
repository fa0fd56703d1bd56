/*
 * Reads bootstrapper engine variables without throwing when a name is absent. Success is reported
 * only for a present, non-null value.
 */
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using static Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine;

namespace Foundation.Installer.Bootstrapper
{
    public static class VariablesExtensions
    {
        public static bool TryGetVariable<TValue>(this Variables<TValue> vars, string name,
            [MaybeNullWhen(false)] out TValue value)
        {
            Check.NotNull(vars, nameof(vars));

            // value is reset to default first, so it is defined on every false return.
            value = default;
            if (!vars.Contains(name))
            {
                return false;
            }

            value = vars[name];

            // A variable that exists but holds null returns false, leaving value null.
            return value is not null;
        }

        public static bool TryGetStringVariable(this BootstrapperApplication bootstrapperApplication, string name,
            [MaybeNullWhen(false)] out string value)
        {
            Check.NotNull(bootstrapperApplication, nameof(bootstrapperApplication));

            // Reuses the generic helper over the engine's string variables, so the same
            // absent-or-null rules apply.
            return bootstrapperApplication.Engine.StringVariables.TryGetVariable(name, out value);
        }
    }
}
