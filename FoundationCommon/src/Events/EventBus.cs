namespace Foundation.Common.Events
{
    /// <summary>
    /// The registered <see cref="IEventBus"/>. Nothing in the program publishes or subscribes
    /// through it yet, so it has no members.
    /// </summary>
    public sealed class EventBus : IEventBus
    {
    }
}
