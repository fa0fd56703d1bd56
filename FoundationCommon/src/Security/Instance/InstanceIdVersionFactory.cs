using Foundation.Annotations;
using Foundation.Common.Data.Persistence;

namespace Foundation.Common.Security.Instance
{
    public static class InstanceIdVersionFactory
    {
        private const string VersionKey = "InstanceIdVersion";

        /// <summary>
        /// A generation kept in the data container, so every user of a machine-wide container
        /// shares it; the first read stores generation 1 when none is there.
        /// </summary>
        public static IInstanceIdVersionProvider CreateVersionProvider(IDataContainer container)
        {
            return new DataContainerVersionProvider(Check.NotNull(container, nameof(container)));
        }

        private sealed class DataContainerVersionProvider : IInstanceIdVersionProvider
        {
            private readonly IDataContainer _container;

            public DataContainerVersionProvider(IDataContainer container) => _container = container;

            public int Version
            {
                get
                {
                    if (_container.TryRead(VersionKey, out int version))
                    {
                        return version;
                    }

                    _container.Write(VersionKey, 1);
                    return 1;
                }
            }
        }
    }
}
