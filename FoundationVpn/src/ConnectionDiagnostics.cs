using System.Collections.Generic;
using Foundation.Annotations;

namespace Foundation.Vpn
{
    /// <summary>
    /// Errors gathered while a connection attempt is prepared; safe to add to from several threads.
    /// </summary>
    public sealed class ConnectionDiagnostics
    {
        private readonly List<string> errorMessages = new List<string>();

        public IReadOnlyList<string> ErrorMessages
        {
            get
            {
                lock (errorMessages)
                {
                    return errorMessages.ToArray();
                }
            }
        }

        public void AddError([NotNull] string message)
        {
            Check.NotNull(message, nameof(message));

            lock (errorMessages)
            {
                errorMessages.Add(message);
            }
        }
    }
}
