namespace App.Common.Sdk.Diagnostics
{
    /// <summary>
    /// Names of the columns an app_error event's details add to the application log.
    /// </summary>
    internal static class AppLogColumns
    {
        /// <summary>
        /// True when the exception came with no details.
        /// </summary>
        public const string WhereIsNull = "where_is_null";
    }
}
