using System;

namespace Foundation.Composition
{
    /// <summary>
    /// Declares, on an assembly, a service it offers and the class that implements it. Nothing
    /// reads it at run time; the assembly's component registers the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CompositionServiceAttribute : Attribute
    {
        public Type? ServiceType { get; set; }

        public Type? ImplementationType { get; set; }

        public string? Name { get; set; }
    }
}
