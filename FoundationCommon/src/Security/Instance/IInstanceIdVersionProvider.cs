namespace Foundation.Common.Security.Instance
{
    /// <summary>
    /// The generation of an instance id; a new generation gives the machine a new id.
    /// </summary>
    public interface IInstanceIdVersionProvider
    {
        int Version { get; }
    }
}
