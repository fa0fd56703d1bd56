using System;
using System.Text;
using Foundation.AuraPlatform.Antivirus.Dto;

namespace Calvotor.Aura.Scanner.OnlineScan
{
    /// <summary>
    ///     Item stored in <see cref="IOnlineScannerCache" />.
    /// </summary>
    /// <param name="OnlineScanResponse">The online scan response.</param>
    /// <param name="DateTime">Date and time when response was received from cloud service.</param>
    public record OnlineScannerCacheItem(OnlineScanResponse OnlineScanResponse, DateTimeOffset DateTime)
    {
        /// <inheritdoc />
        public override string ToString()
        {
            // Same layout as the record's default ToString, e.g. "OnlineScannerCacheItem {
            // OnlineScanResponse = ..., DateTime = ... }".
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(nameof(OnlineScannerCacheItem));
            stringBuilder.Append(" { ");
            // PrintMembers returns true when it wrote members, which then need a space before the
            // closing brace.
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }

            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }
    }
}
