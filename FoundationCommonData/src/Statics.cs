using System.Runtime.Serialization;

namespace Foundation.Common.Data
{
    /// <summary>
    /// Provides a set of static (Shared in Visual Basic) members for all class library types.
    /// </summary>
    internal static class Statics
    {
        #region Constants

        /// <summary>
        /// The shared formatter converter.
        /// </summary>
        public static readonly IFormatterConverter FormatterConverter = new FormatterConverter();

        #endregion
    }
}
