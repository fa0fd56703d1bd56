/*
 * Returns the saved file path for a binary id and target path.
 */
namespace Calvotor.Sdk.Setup.Actions;

public interface IBinaryResolver
{
    string Resolve(string id, string name);
}
