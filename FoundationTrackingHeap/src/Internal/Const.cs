namespace Foundation.Tracking.Heap.Internal
{
    internal static class Const
    {
        /// <summary>
        /// The name events target this backend by.
        /// </summary>
        public const string DeviceName = HeapDefs.Target;
    }
}
