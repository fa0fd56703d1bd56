/*
 * A plan with a title, comparable for equality with other plans.
 */
using System;

namespace Foundation.Auth
{
    public interface IPlan : IEquatable<IPlan>
    {
        string Title { get; }
    }
}
