namespace Calvotor.Aura.Manager.State
{
    internal partial class ServicesStateProvider
    {
        // Pieces of the log messages: Observer formats a changed property and its value, the
        // others name a watched service and whether it runs.
        private const string Observer = "{0}: {1}";
        private const string Service = "Service ";
        private const string Minifilter = "minifilter {2} {1}";
        private const string SecurityProduct = "Security product {2} {1}";
        private const string Running = "running";
        private const string NotRunning = " no longer";
    }
}
