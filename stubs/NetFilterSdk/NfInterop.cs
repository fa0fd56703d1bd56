// Stand-in for the NetFilter SDK's call helper (NfInterop): runs a driver call and turns a failed
// status into an exception.
using System;

namespace Foundation.NetFilterSdk.Interop
{
    public static class NfInterop
    {
        /// <summary>
        /// Throws <see cref="InvalidOperationException"/> naming the status when the call did not
        /// succeed.
        /// </summary>
        public static void NFCall(Func<NF_STATUS> call)
        {
            if (call == null)
            {
                throw new ArgumentNullException(nameof(call));
            }

            var status = call();
            if (status != NF_STATUS.NF_STATUS_SUCCESS)
            {
                throw new InvalidOperationException("The NetFilter driver call failed with " + status + ".");
            }
        }
    }
}
