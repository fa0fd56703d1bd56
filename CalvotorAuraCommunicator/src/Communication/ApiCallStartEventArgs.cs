namespace Calvotor.Aura.Communicator.Communication;

/// <summary>
/// Represents the event arguments for when an API call starts.
/// </summary>
public class ApiCallStartEventArgs : ApiCallEventArgs
{
    /// <inheritdoc />
    public ApiCallStartEventArgs(Guid id, int index, string methodName, ApiCallGroup group) 
        : base(id, index, methodName)
    {
        // Only the start event carries the group, so a handler that needs the group of an ending
        // call must look it up from its start.
        Group = group;
    }

    /// <summary>
    /// Gets the group to which the API call belongs.
    /// </summary>
    public ApiCallGroup Group { get; }
}
