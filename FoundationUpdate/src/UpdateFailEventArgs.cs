using System;

namespace Foundation.Update
{
    /// <summary>
    /// Says who started the failed install and why it failed.
    /// </summary>
    public sealed class UpdateFailEventArgs : EventArgs
    {
        public UpdateFailEventArgs(UpdateInvocationType invocationType, UpdateFail error)
        {
            InvocationType = invocationType;
            Error = error;
        }

        public UpdateInvocationType InvocationType { get; }

        public UpdateFail Error { get; }
    }
}
