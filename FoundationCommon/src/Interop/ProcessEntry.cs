namespace Foundation.Common.Interop
{
    /// <summary>
    /// A process as the system's process list gives it.
    /// </summary>
    public struct ProcessEntry
    {
        public ProcessEntry(int id, int parentId, string fileName, int threadCount)
        {
            Id = id;
            ParentId = parentId;
            FileName = fileName;
            ThreadCount = threadCount;
        }

        public int Id { get; }

        public int ParentId { get; }

        /// <summary>
        /// The executable's file name, without its folder.
        /// </summary>
        public string FileName { get; }

        public int ThreadCount { get; }
    }
}
