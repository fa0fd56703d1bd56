using System.Collections.Generic;
using System.Threading;

namespace Foundation.Common.Processor
{
    public interface IProcessorInfoProvider
    {
        /// <summary>The machine's processors, read from WMI as they are enumerated.</summary>
        IAsyncEnumerable<ProcessorUnit> EnumerateProcessors(CancellationToken cancellationToken);
    }
}
