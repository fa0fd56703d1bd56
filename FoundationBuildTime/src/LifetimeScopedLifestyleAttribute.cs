using System;

namespace Foundation.BuildTime
{
    /// <summary>
    /// Marks a lifetime-scoped class with the way its instance is given up when its scope ends
    /// (a type nested in <see cref="Withdrawal"/>). Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class LifetimeScopedLifestyleAttribute : Attribute
    {
        public LifetimeScopedLifestyleAttribute(Type withdrawal)
        {
            Withdrawal = withdrawal;
        }

        public Type Withdrawal { get; }
    }

    /// <summary>
    /// The ways a scoped instance is given up.
    /// </summary>
    public static class Withdrawal
    {
        /// <summary>
        /// One instance serves every scope.
        /// </summary>
        public sealed class Singleton
        {
            private Singleton()
            {
            }
        }
    }
}
