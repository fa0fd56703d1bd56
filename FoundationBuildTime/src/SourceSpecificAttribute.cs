using System;

namespace Foundation.BuildTime
{
    /// <summary>
    /// Marks a class whose build differs with the value of a source key (<see cref="SourceKeys"/>).
    /// Nothing reads it at run time.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class SourceSpecificAttribute : Attribute
    {
        public SourceSpecificAttribute(string sourceKey)
        {
            SourceKey = sourceKey;
        }

        public string SourceKey { get; }
    }

    /// <summary>
    /// The keys a build can vary by.
    /// </summary>
    public static class SourceKeys
    {
        /// <summary>
        /// The product family the build is for.
        /// </summary>
        public const string Family = "Family";
    }
}
