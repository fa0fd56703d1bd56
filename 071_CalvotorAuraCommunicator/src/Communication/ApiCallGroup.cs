namespace Calvotor.Aura.Communicator.Communication
{
    /// <summary>
    /// Values are fixed integers, so renumbering them changes any stored or compared group.
    /// </summary>
    public enum ApiCallGroup : int
    {
        None = 0,
        Critical = 1,
    }
}
