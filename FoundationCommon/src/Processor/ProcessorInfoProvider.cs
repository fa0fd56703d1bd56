using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Foundation.Common.Processor
{
    /// <summary>Reads the processors from WMI's Win32_Processor class.</summary>
    public sealed class ProcessorInfoProvider : IProcessorInfoProvider
    {
        /// <summary>
        /// The token only stops Task.Run if it is cancelled before the query starts. A query that
        /// is already running completes.
        /// </summary>
        public async IAsyncEnumerable<ProcessorUnit> EnumerateProcessors([EnumeratorCancellation] CancellationToken cancellationToken)
        {
            // WMI queries block, so they run off the caller's thread.
            var processors = await Task.Run(() => QueryProcessors(), cancellationToken).ConfigureAwait(false);
            foreach (var processor in processors)
            {
                // Cancellation is honoured between the items yielded.
                cancellationToken.ThrowIfCancellationRequested();
                yield return processor;
            }
        }

        private static List<ProcessorUnit> QueryProcessors()
        {
            var processors = new List<ProcessorUnit>();
            using (var searcher = new ManagementObjectSearcher("SELECT Name, Architecture FROM Win32_Processor"))
            using (var results = searcher.Get())
            {
                foreach (ManagementBaseObject result in results)
                {
                    // Each result is disposed so its WMI object is let go as soon as it has been
                    // read.
                    using (result)
                    {
                        // A missing Name becomes an empty string.
                        var name = result["Name"] as string ?? string.Empty;
                        // A null Architecture converts to 0 and reads as X86. Numbers that have no
                        // name stay as unnamed enum values.
                        var architecture = (ProcessorArchitecture)System.Convert.ToInt32(result["Architecture"]);
                        processors.Add(new ProcessorUnit(name.Trim(), architecture));
                    }
                }
            }

            return processors;
        }
    }
}
