/*
 * Event carrying a RawCommandLine value when a second instance starts.
 */
using System;
using Foundation.Common;

namespace Foundation.Sdk.SingleInstance
{
    public interface INotifySecondInstance
    {
        event EventHandler<ValueEventArgs<RawCommandLine>> SecondInstanceStart;
    }
}
