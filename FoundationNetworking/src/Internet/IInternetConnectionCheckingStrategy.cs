namespace Foundation.Networking.Internet
{
    /// <summary>
    /// One way of telling whether the internet can be reached.
    /// </summary>
    public interface IInternetConnectionCheckingStrategy
    {
        bool IsConnectedToInternet { get; }
    }
}
