using System.Collections.Generic;

namespace Foundation.UnifiedApi
{
    /// <summary>
    /// Extra headers sent with every request to the account backend.
    /// </summary>
    public interface IUnifiedApiCustomHeaderInjecting
    {
        IReadOnlyDictionary<string, string> GetHeaders();

        void SetHeader(string name, string value);
    }

    internal sealed class UnifiedApiCustomHeaderInjector : IUnifiedApiCustomHeaderInjecting
    {
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        /// <summary>
        /// Returns a copy, so callers can enumerate it while SetHeader runs on another thread.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetHeaders()
        {
            lock (headers)
            {
                return new Dictionary<string, string>(headers);
            }
        }

        public void SetHeader(string name, string value)
        {
            lock (headers)
            {
                // Setting the same name again replaces the value. Names use the default comparer,
                // so "X-A" and "x-a" are separate entries.
                headers[name] = value;
            }
        }
    }
}
