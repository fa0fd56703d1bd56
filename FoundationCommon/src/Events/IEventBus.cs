namespace Foundation.Common.Events
{
    /// <summary>The process-wide event bus the service and the client register as a singleton.</summary>
    public interface IEventBus
    {
    }
}
