using System.Collections.Generic;

namespace Foundation.ErrorTracking.AppCenter
{
    /// <summary>
    /// Context properties added to every error log (see <see cref="LogProperties.StandardNames"/>).
    /// </summary>
    internal interface IPropertiesProvider
    {
        IReadOnlyDictionary<string, object> GetProperties();
    }
}
