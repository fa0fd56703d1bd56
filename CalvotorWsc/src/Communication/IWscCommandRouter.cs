using System;
using Calvotor.Common;
using Foundation.Common;

namespace Calvotor.Wsc.Communication
{
    /// <summary>
    /// Tells the actions the Windows Security Center asks the product for.
    /// </summary>
    public interface IWscCommandRouter
    {
        event EventHandler<ValueEventArgs<ActionType>> WscCommandReceived;
    }
}
