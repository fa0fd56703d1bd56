using System;

namespace Foundation.Common.Debugging
{
    /// <summary>
    /// Groups of quirks; a set of groups addresses nested containers (see
    /// <see cref="QuirkContainer"/>).
    /// </summary>
    [Flags]
    public enum QuirkGroup
    {
        None = 0,
        General = 1,
        Routing = 2
    }
}
