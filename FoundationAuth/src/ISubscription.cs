/*
 * A user's subscription term: name, start and end, renewal flag and active state, comparable for
 * equality.
 */
using System;

namespace Foundation.Auth
{
    public interface ISubscription : IEquatable<ISubscription>
    {
        string UserId { get; }
        string Name { get; }
        DateTime TermStart { get; }
        DateTime TermEnd { get; }
        bool TermRenews { get; }

        bool IsActive { get; }
    }
}
