using System;
using System.Collections.Generic;
using System.Globalization;
using Foundation.Annotations;

namespace Foundation.Common.Instrumentation
{
    /// <summary>
    /// Builds a WQL condition (the part after WHERE) from comparisons joined with AND.
    /// </summary>
    public sealed class WmiConditionBuilder
    {
        public enum Operator
        {
            IsEqualTo,
            IsNotEqualTo
        }

        private readonly List<string> _terms = new List<string>();

        public WmiConditionBuilder Where(string property, Operator @operator, object value)
        {
            Check.NotEmpty(property, nameof(property));

            var comparison = @operator switch
            {
                Operator.IsEqualTo => "=",
                Operator.IsNotEqualTo => "<>",
                _ => throw new ArgumentOutOfRangeException(nameof(@operator))
            };

            _terms.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", property, comparison, FormatValue(value)));
            return this;
        }

        public string Build() => string.Join(" AND ", _terms);

        /// <summary>
        /// Strings are quoted with their quotes and backslashes escaped; booleans and numbers go
        /// as they are.
        /// </summary>
        private static string FormatValue(object value) => value switch
        {
            null => "NULL",
            bool b => b ? "TRUE" : "FALSE",
            string s => "'" + s.Replace("\\", "\\\\").Replace("'", "\\'") + "'",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => "'" + value.ToString()!.Replace("\\", "\\\\").Replace("'", "\\'") + "'"
        };
    }
}
