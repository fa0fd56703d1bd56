namespace Foundation.Tracking.Declarative
{
    /// <summary>
    /// Marks an event type that describes itself through its metadata attributes and is tracked
    /// through <see cref="IMetaEventTracker"/>.
    /// </summary>
    public interface IMetaEvent<TEvent>
        where TEvent : class
    {
    }
}
