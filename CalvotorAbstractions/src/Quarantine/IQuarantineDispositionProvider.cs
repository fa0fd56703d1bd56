/*
 * Answers, for a file path, whether the quarantine holds a disposition for it.
 */
namespace Calvotor.Abstractions.Quarantine;

public interface IQuarantineDispositionProvider
{
    bool HasDisposition(string path);
}
