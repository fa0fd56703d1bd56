namespace Suite.Common.Communication
{
    /// <summary>
    /// Marks the class that it has to be launched as elevated inside the sandbox.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class ElevatedAttribute
        : System.Attribute
    {
    }
}
