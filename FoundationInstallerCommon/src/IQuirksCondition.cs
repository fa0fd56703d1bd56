namespace Foundation.Installer.Common
{
    /// <summary>
    /// Holds when extra tracing is asked for on this machine.
    /// </summary>
    public interface IQuirksCondition : ICondition
    {
    }
}
