using System;

namespace Foundation.Composition
{
    /// <summary>
    /// Marks a class whose registration helpers were generated at build time. Nothing reads it
    /// at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class GenerateDiExtensionsAttribute : Attribute
    {
    }

    /// <summary>
    /// Records the service <typeparamref name="TService"/> a class is injected as, under a name.
    /// Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class DiInjectAttribute<TService> : Attribute
    {
        public DiInjectAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
