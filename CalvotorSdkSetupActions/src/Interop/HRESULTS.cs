namespace Calvotor.Sdk.Setup.Actions.Interop
{
    /// <summary>
    /// Result codes the native calls return.
    /// </summary>
    internal enum HRESULTS
    {
        S_OK = 0,
        S_FALSE = 1,
        ERROR_MORE_DATA = 234,
    }
}
