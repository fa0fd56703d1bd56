/*
 * Declares a factory that builds process, memory and target-assembly detail records, where only
 * the target-assembly record is built from exception info.
 */
using Foundation.Common.Diagnostics;

namespace Foundation.Diagnostics.AppDetails;

public interface IDetailsFactory
{
    ProcessDetails GetProcessDetails();
    MemoryDetails GetMemoryDetails();
    TargetAssemblyDetails GetTargetAssemblyDetails(ExceptionInfo exceptionInfo);
}
