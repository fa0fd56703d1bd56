namespace Calvotor.Aura.Communicator.Communication;

/// <summary>
/// Represents the event arguments for when an API call ends.
/// </summary>
public class ApiCallEndEventArgs : ApiCallEventArgs
{
    /// <inheritdoc />
    public ApiCallEndEventArgs(Guid id, int index, string methodName)
        : base(id, index, methodName)
    {
    }
}
