using System;
using System.Collections.Generic;

namespace Foundation.Common.Data.Declarative
{
    /// <summary>
    /// A set of named values whose names are not known in advance.
    /// </summary>
    public sealed class DynamicBag : Dictionary<string, object>
    {
        /// <summary>
        /// Initializes a new, empty instance of the <see cref="DynamicBag"/> class; names are compared ordinally.
        /// </summary>
        public DynamicBag()
            : base(StringComparer.Ordinal)
        {
        }
    }
}
