namespace Foundation.Rpc.Client
{
    /// <summary>
    /// The callback channel seen as a source of events: event subscriptions made on a service
    /// management proxy go, by accessor name, to the object registered under this type.
    /// </summary>
    public interface ICallbackEvents
    {
    }
}
