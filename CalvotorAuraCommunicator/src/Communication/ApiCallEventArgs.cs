namespace Calvotor.Aura.Communicator.Communication;

/// <summary>
/// Represents the base class for event arguments related to API calls.
/// </summary>
public abstract class ApiCallEventArgs : EventArgs
{
    /// <summary>
    /// No argument is checked here, so a null method name or empty Guid passes through unchanged;
    /// subclasses pair start and end events by these values.
    /// </summary>
    protected ApiCallEventArgs(Guid id, int index, string methodName)
    {
        Id = id;
        Index = index;
        MethodName = methodName;
    }

    /// <summary>
    /// Gets the unique identifier for the API call.
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Gets the index of the API Call.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Gets the name of the method that was called.
    /// </summary>
    public string MethodName { get; }
}
