/*
 * String indexer through which actions read and write named properties.
 */
namespace Calvotor.Sdk.Setup.Actions;

public interface IPropertiesResolver
{
    string this[string propertyName] { get; set; }
}
