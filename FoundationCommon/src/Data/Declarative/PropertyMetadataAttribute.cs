using System;
using Foundation.Annotations;

namespace Foundation.Common.Data.Declarative
{
    /// <summary>
    /// Names the field under which a property is reported.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public sealed class PropertyMetadataAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyMetadataAttribute"/> class.
        /// </summary>
        /// <param name="name">The reported field name.</param>
        public PropertyMetadataAttribute([NotNull] string name)
        {
            Check.NotEmpty(name, nameof(name));

            Name = name;
        }

        /// <summary>
        /// Gets the reported field name.
        /// </summary>
        public string Name { get; }
    }
}
