using System;

namespace Foundation.BuildTime
{
    /// <summary>
    /// Marks a class registered only when an assembly of the given family (<see cref="Assembly.Families"/>)
    /// is part of the program. Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ConditionalOnAssemblyAttribute : Attribute
    {
        public ConditionalOnAssemblyAttribute(string assemblyFamily)
        {
            AssemblyFamily = assemblyFamily;
        }

        public string AssemblyFamily { get; }
    }

    /// <summary>
    /// Names of the program's assemblies, for build-time conditions.
    /// </summary>
    public static class Assembly
    {
        public static class Families
        {
            /// <summary>
            /// The assemblies of the paid features.
            /// </summary>
            public const string Premium = "Premium";
        }
    }
}
