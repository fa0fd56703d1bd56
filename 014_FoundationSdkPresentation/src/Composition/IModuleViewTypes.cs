using System;
using System.Collections.Generic;

namespace Foundation.Sdk.Presentation.Composition
{
    /// <summary>
    /// The view types a module brings.
    /// </summary>
    public interface IModuleViewTypes
    {
        IReadOnlyCollection<Type> EnumerateViews();
    }
}
