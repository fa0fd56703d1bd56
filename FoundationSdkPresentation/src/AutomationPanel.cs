/*
 * Hosts content in a pane for UI Automation: the panel supplies a nested peer that reports the
 * Pane control type and the concrete class name.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Foundation.Sdk.Presentation
{
    public class AutomationPanel
        : ContentControl
    {
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Peer(this);
        }

        // [private to AutomationPanel]
        private sealed class Peer
            : FrameworkElementAutomationPeer
        {
            public Peer(ContentControl owner)
                : base(owner)
            {
            }

            protected override string GetClassNameCore()
            {
                // This uses the runtime type, so a subclass named ReportPanel is reported as
                // ReportPanel, not AutomationPanel.
                return Owner.GetType().Name;
            }

            protected override AutomationControlType GetAutomationControlTypeCore()
            {
                return AutomationControlType.Pane;
            }
        }
    }
}
