/*
 * Gathers runtime diagnostics about the current process for the IDetailsFactory contract: identity
 * and versions, memory usage with .NET heap counters, and the assembly behind a given exception.
 * Each public Get method creates a new details object and passes it to a static Fill method. That
 * method sets whatever it can read and leaves defaults where a query fails. Native query failures
 * and missing counters are absorbed rather than thrown to the caller. The parent process is looked
 * up once, at type initialization, and reused by later calls.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Foundation.Common;
using Foundation.Common.Diagnostics;
using Foundation.Common.Extensions;
using Foundation.Common.Interop;
using Foundation.Common.Process;
using Foundation.Common.Threading;
using NLog;

namespace Foundation.Diagnostics.AppDetails
{
  internal class DetailsFactory : IDetailsFactory
  {
    private static readonly ILogger Log;
    /// <summary>
    /// Null when no parent could be found; assigned only in the static constructor.
    /// </summary>
    private static readonly ProcessEntry? _parentProcess;

    static DetailsFactory()
    {
      Log = LogManager.GetCurrentClassLogger();
      // Computed once here, so every ProcessDetails built by this type reports this same cached
      // parent entry.
      _parentProcess = GetParentProcess();
    }

    /// <summary>
    /// Name, path and versions are set only when the full image name can be queried, and uptime
    /// only when process times can be. A Win32Exception from any step keeps the fields already set
    /// and still returns the object.
    /// </summary>
    private static ProcessDetails FillProcessDetails(ProcessDetails processDetails)
    {
      //this process is running 

      try
      {
        using (var currentProcessHandle = ProcessHandle.FromCurrent())
        {
          string processFullPath;
          ProcessThreadTimes times = default;

          if (ProcessInformation.TryQueryProcessFullImageName(currentProcessHandle,
                                                              out processFullPath))
          {
            processDetails.ProcessName    = Path.GetFileName(processFullPath);
            processDetails.ProcessPath    = Path.GetFullPath(processFullPath);
            var fileVersionInfo           = FileVersionInfo.GetVersionInfo(processFullPath);
            processDetails.ProductVersion = fileVersionInfo.GetPureProductVersion();
            processDetails.FileVersion    = fileVersionInfo.FileVersion;
            try
            {
              // Throws for a native executable as well; BadImageFormatException and
              // UnauthorizedAccessException are caught here, and the message is stored in place of the version.
              processDetails.AssemblyVersion = AssemblyName.GetAssemblyName(processFullPath).Version.ToString();
            }
            catch (UnauthorizedAccessException ex)
            {
              processDetails.AssemblyVersion = ex.Message;
            }
            catch (BadImageFormatException ex)
            {
              processDetails.AssemblyVersion = ex.Message;
            }
          }

          if (ProcessInformation.TryQueryProcessTimes(currentProcessHandle, ref times))
          {
            processDetails.UpTime = Chrono.ToUnixTimeMilliseconds(times.UpTime);
          }

          if (_parentProcess != null)
          {
            var parentProcess = _parentProcess.Value;
            // For Id 1234 and FileName app.exe this yields "1234, (Signity: app.exe)".
            processDetails.ParentProcess = $"{parentProcess.Id}, (Signity: {parentProcess.FileName})";
          }
        }
      }
      catch (Win32Exception)
      {
        //win32 exceptions originates on native calls will be triggered when something goes wrong, 
        //for example when trying qurey process details were the user that made the request don't have privileges to get the process full path.
      }

      return processDetails;
    }
    /// <summary>
    /// Treats the second entry of the current process tree as the parent. With fewer than two
    /// entries, First throws InvalidOperationException, which is caught and yields null.
    /// </summary>
    private static ProcessEntry? GetParentProcess()
    {
      try
      {
        return ProcessExtensions.EnumerateCurrentProcessTree()
                                .Take(2)
                                .Skip(1)
                                .First();
      }
      catch (InvalidOperationException)
      {
      }

      return null;
    }

    /// <summary>
    /// The four process-level fields are filled first. The attributed counter properties are filled
    /// only when the process entry supplies a file name and a matching performance counter instance
    /// exists; otherwise they stay zero.
    /// </summary>
    private static MemoryDetails FillMemoryDetails(MemoryDetails memoryDetails)
    {
      string? processFileName                      = null;
      ProcessMemoryCounters processMemoryCounters  = default;

      if (ProcessInformation.TryQueryCurrentProcessMemoryCounters(ref processMemoryCounters))
      {
        memoryDetails.WorkingSet     = processMemoryCounters.WorkingSetSize;
        memoryDetails.PrivateMemory  = processMemoryCounters.PrivateUsage;
        memoryDetails.VirtualMemory  = processMemoryCounters.PagefileUsage;
      }
      ProcessEntry currentProcessEntry = default;
      if(ProcessExtensions.TryGetCurrentProcessEntry(ref currentProcessEntry))
      {
        processFileName             = currentProcessEntry.FileName;
        memoryDetails.ThreadsCount  = currentProcessEntry.ThreadCount;
      }

      // Short-circuits, so TryGetCounters is never called without a file name.
      if (processFileName is null || !TryGetCounters(processFileName, out var processCounters))
      {
        return memoryDetails;
      }

      using (Disposable.Create(processCounters.OfType<IDisposable>()))
      {
        // Properties without a PerformanceCounterAttribute, such as WorkingSet, have a null
        // counter name and are skipped. For the rest, the first counter whose name matches exactly
        // supplies its RawValue.
        foreach (var property in typeof(MemoryDetails).GetProperties())
        {
          var attribute = property.GetCustomAttribute<PerformanceCounterAttribute>(true);

          var counterName = attribute?.Name;
          if (!string.IsNullOrWhiteSpace(counterName))
          {
            var counter = processCounters.FirstOrDefault(c => c.CounterName == counterName);
            if (counter != null)
            {
              var valueRaw = counter.RawValue;

              property.SetValue(memoryDetails, valueRaw);
            }
          }
        }

        return memoryDetails;
      }
    }
    /// <summary>
    /// Returns true with the counters of the process's instance in the ".NET CLR Memory" category.
    /// Every other path, including the caught exceptions, returns false with counters null.
    /// </summary>
    private static bool TryGetCounters(string  processName, 
                                       [MaybeNullWhen(false)]  out PerformanceCounter[] counters)
    {
      counters = null;

      using (Thread.CurrentThread.SetThreadCulture(CultureInfo.InvariantCulture))
      {
        try
        {
          // Only the first category that passes IsMemoryOrGcCategory is used.
          var category = PerformanceCounterCategory.GetCategories()
                                             .FirstOrDefault(IsMemoryOrGcCategory);

          if (category == null)
          {
            return false;
          }

          // Tries the name as given and then without its extension: if app.exe has no instance,
          // app is tried.
          if (!category.InstanceExists(processName))
          {
            processName = Path.GetFileNameWithoutExtension(processName);

            if (!category.InstanceExists(processName))
            {
              return false;
            }
          }

          counters = category.GetCounters(processName);
          return true;
        }
        catch (InvalidOperationException ex)
        {
          Log.Error(ex, "this operation should be ok, no idea whats wrong");
        }
        catch (Win32Exception ex) //this is usually an unauthorized exception (different privileges)
        {
          Log.Error(ex, "this operation should be ok, no idea whats wrong");
        }
        catch (Exception ex)
        {
          // Any other exception type is also reported to ExceptionPolicy before it is logged.
          ExceptionPolicy.ReportException(ex);
          Log.Error(ex, "unknown error requesting process counters");
        }
        return false;
      }


      bool IsMemoryOrGcCategory(PerformanceCounterCategory category)
        => category.CategoryName == ".NET CLR Memory" &&
           category.CategoryType == PerformanceCounterCategoryType.MultiInstance;
    }

    /// <summary>
    /// Starts from placeholder values and replaces only what the exception reveals. With a null
    /// exceptionInfo, or an ExceptionObject that is not an Exception, all four placeholders are
    /// stored.
    /// </summary>
    private static TargetAssemblyDetails FillTargetAssemblyDetails(TargetAssemblyDetails targetAssemblyDetails, 
                                                                   ExceptionInfo?        exceptionInfo)
    {
      var fileVersion = AssemblyExtensions.UndefinedVersion;
      var handledFrom = "undefined source";
      var assemblyPath  = "unknown path";
      var assemblyFound = false;


      
      
      if (exceptionInfo?.ExceptionObject is Exception ex)
      {
        // Takes the first dot-separated part of Source, so "Foundation.Common" gives "Foundation".
        // A null Source, or one made only of dots, keeps the placeholder.
        handledFrom = ex.Source?.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() 
                      ?? handledFrom;


        Type? declaringType = null;

        // Reading TargetSite can throw FileNotFoundException; it is ignored, and declaringType
        // stays null.
        try
        {
          declaringType = ex.TargetSite?.DeclaringType;
        }
        catch (FileNotFoundException)
        {
        }

        if (declaringType != null)
        {
          // ReSharper disable once AssignNullToNotNullAttribute
          assemblyPath  = declaringType.Assembly.Location;
          // If no file exists at the assembly's Location, for example when it is empty,
          // AssemblyFound stays false and UndefinedVersion is kept.
          assemblyFound = File.Exists(assemblyPath);
          if (assemblyFound)
          {
            fileVersion = AssemblyName.GetAssemblyName(assemblyPath).Version;
          }
        }
      }

      targetAssemblyDetails.HandledFrom      = handledFrom;
      targetAssemblyDetails.AssemblyLocation = assemblyPath;
      targetAssemblyDetails.AssemblyFound    = assemblyFound;
      targetAssemblyDetails.FileVersion      = fileVersion.ToString();
      
      return targetAssemblyDetails;
    }

    /// <summary>
    /// Each Get call builds a fresh details object before filling it.
    /// </summary>
    public ProcessDetails GetProcessDetails()
    {
      return FillProcessDetails(new ProcessDetails());
    }
    public MemoryDetails GetMemoryDetails()
    {
      return FillMemoryDetails(new MemoryDetails());
    }
    public TargetAssemblyDetails GetTargetAssemblyDetails(ExceptionInfo? exceptionInfo)
    {
      return FillTargetAssemblyDetails(new TargetAssemblyDetails(), exceptionInfo);
    }

  }
}
