/*
 * Exposes the Debug and Topmost routed UI commands as single static instances, so gesture
 * declarations and class bindings all refer to the same command objects.
 */
using System.Windows.Input;

namespace Suite.Client.Presentation.Views.Auxiliary
{
    public static class Shortcuts
    {
        private static readonly RoutedUICommand DebugInternal = new RoutedUICommand("Debug", "Debug", typeof(Shortcuts));

        private static readonly RoutedUICommand TopmostInternal = new RoutedUICommand("Topmost", "Topmost", typeof(Shortcuts));

        public static RoutedUICommand Debug => DebugInternal;

        public static RoutedUICommand Topmost => TopmostInternal;
    }
}
