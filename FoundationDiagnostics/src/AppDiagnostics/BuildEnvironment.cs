/*
 * Reports a debug build when the assembly's short product version has build number 99, checked
 * once when the type loads and copied into each instance.
 */
using System.Reflection;
using Foundation.Common.Extensions;

namespace Foundation.Diagnostics.AppDiagnostics
{
    internal sealed class BuildEnvironment : IBuildEnvironment
    {
        private static readonly bool _debugIdentifier;

        static BuildEnvironment()
        {
            var targetAssembly = typeof(BuildEnvironment).Assembly;
            var assemblyName = targetAssembly.GetProductVersionShort();
            // Any other build number leaves the flag at its default of false.
            if (assemblyName.Build == 99)
                _debugIdentifier = true;
        }

        private readonly bool _isDebug;

        public BuildEnvironment()
        {
            _isDebug = _debugIdentifier;
        }

        public bool IsDebugBuild => _isDebug;
    }
}
