/*
 * Holds memory figures for the current process. The first four properties are set directly from
 * process memory counters and the process entry. Each attributed property is set by reflection in
 * DetailsFactory, where its attribute name must exactly match a counter name in the ".NET CLR
 * Memory" category. An attributed property whose counter is not found keeps zero.
 */
using System;

namespace Foundation.Diagnostics.AppDetails
{
  public class MemoryDetails
  {
    //getighfrom Process
    public long WorkingSet { get; set; }
    public long VirtualMemory { get; set; }
    public long PrivateMemory { get; set; }
    public long ThreadsCount { get; set; }
    //gethfrom ProcessCounter
    [PerformanceCounterAttribute("# Bytes in all Heaps")]
    public long BytesInAllHeaps { get; set; }
    [PerformanceCounterAttribute("# Gen 2 Collections")]
    public long Gen2Collections { get; set; }
    [PerformanceCounterAttribute("# Total committed Bytes")]
    public long TotalCommittedBytes { get; set; }
    [PerformanceCounterAttribute("# Total reserved Bytes")]
    public long TotalReservedBytes { get; set; }
    [PerformanceCounterAttribute("Finalization Survivors")]
    public long FinalizationSurvivors { get; set; }
    [PerformanceCounterAttribute("Gen 2 heap size")]
    public long Gen2HeapSize { get; set; }
    [PerformanceCounterAttribute("Large Object Heap size")]
    public long LargeObjectHeapSize { get; set; }
    [PerformanceCounterAttribute("# of Pinned Objects")]
    public long PinnedObjects { get; set; }
    [PerformanceCounterAttribute("# GC handles")]
    public long GCHandles { get; set; }
  }
}
