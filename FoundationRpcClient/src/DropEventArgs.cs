/*
 * Event arguments carrying a single read-only flag, IsIdle, set by the constructor.
 */
using System;

namespace Foundation.Rpc.Client
{
    public class DropEventArgs : EventArgs
    {
        public DropEventArgs(bool isIdle)
        {
            IsIdle = isIdle;
        }

        public bool IsIdle { get; }
    }
}
