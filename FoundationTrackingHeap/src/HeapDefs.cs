/*
 * Holds one constant string naming the tracking target used for Heap.
 */
namespace Foundation.Tracking.Heap;

public static class HeapDefs
{
    public const string Target = "Heap";
}
