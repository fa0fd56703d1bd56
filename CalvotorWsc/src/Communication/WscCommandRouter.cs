using System;
using Calvotor.Common;
using Foundation.Common;

namespace Calvotor.Wsc.Communication
{
    /// <summary>
    /// Hands each action the remediation program sends on to the handlers of the action.
    /// </summary>
    internal sealed class WscCommandRouter : IWscCommandRouter
    {
        public event EventHandler<ValueEventArgs<ActionType>> WscCommandReceived;

        public void Route(ActionType action)
        {
            WscCommandReceived.SafeEmit(this, action);
        }
    }
}
