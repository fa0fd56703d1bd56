/*
 * Extends the files gatherer contract with a settable text description.
 */
using Foundation.Diagnostics;

namespace Suite.Diagnostics.Gatherers
{
    public interface IDescriptionGatherer : IFilesGatherer
    {
        string Description { get; set; }
    }
}
