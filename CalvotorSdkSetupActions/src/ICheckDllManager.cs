/*
 * Declares one parameterless Prepare operation that returns no value.
 */
namespace Calvotor.Sdk.Setup.Actions;

public interface ICheckDllManager
{
    void Prepare();
}
