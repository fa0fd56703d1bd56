/*
 * Builds a per-module data catalog whose user and system containers are sub-containers, named by
 * the constructor argument, of the parent's containers. OnBootstrap gets the parent's
 * IDataContainerCatalog and builds the nested catalog. It then registers the catalog itself, and
 * registers its user container under IDataContainer and IDataContainerReader. The behavior keeps
 * the nested catalog in a field, so TryGetService can hand it out and OnDestroy can dispose it.
 */
using System;
using Foundation.Common.Data.Persistence;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Modularity;

using Check = Foundation.Annotations.Check;

namespace Suite.Common.Composition
{
    public sealed class NestedDataContainerModuleBehavior
        : ModuleBehavior,
          IModuleServiceLocator
    {
        #region fields

        private readonly string m_nestedContainerName;
        /// <summary>
        /// Null until OnBootstrap runs and again after OnDestroy. This behavior owns the instance
        /// and disposes it.
        /// </summary>
        private NestedDataContainerImp m_nestedContainerImp;

        #endregion fields

        #region constructors

        public NestedDataContainerModuleBehavior(string subContainerName)
        {
            // An empty name is rejected here, before any container is opened.
            Check.NotEmpty(
                subContainerName,
                $"{nameof(NestedDataContainerModuleBehavior)} can not have an empty value for a "
              + $"nested data container name.");

            m_nestedContainerName = subContainerName;
        }

        #endregion constructors

        #region methods

        public override void OnBootstrap(
            ICompositionRegistrar registrar,
            IServiceRegistry parentContainer)
        {
            Check.NotNull(registrar, nameof(registrar));
            Check.NotNull(parentContainer, nameof(parentContainer));

            // A repeated bootstrap first disposes the sub-containers opened by the previous one,
            // so they are not left open.
            m_nestedContainerImp?.Dispose();

            var catalog = parentContainer.GetInstance<IDataContainerCatalog>();
            m_nestedContainerImp = new NestedDataContainerImp(
                catalog,
                m_nestedContainerName);

            registrar.RegisterInstance(
                m_nestedContainerImp,
                false);

            // Inside the module, IDataContainer and IDataContainerReader resolve to the nested
            // user container rather than to the catalog.
            registrar.RegisterInstance(
                new[] { typeof(IDataContainer), typeof(IDataContainerReader) },
                m_nestedContainerImp.UserDataContainer,
                true);
        }

        public override void OnDestroy()
        {
            m_nestedContainerImp?.Dispose();
            m_nestedContainerImp = null;

            base.OnDestroy();
        }

        #endregion methods

        #region IModuleServiceLocator implementation

        bool IModuleServiceLocator.TryGetService<TService>(out TService service)
        {
            // The match succeeds only when TService is a type the nested catalog implements, such
            // as IDataContainerCatalog or IDisposable. Before bootstrap or after destroy the field
            // is null, so the method returns false.
            if (m_nestedContainerImp is TService casted)
            {
                service = casted;
                return true;
            }

            service = default;
            return false;
        }

        #endregion IModuleServiceLocator implementation

        #region NestedDataContainerImp

        /// <summary>
        /// Its user and system containers are both opened from the parent catalog under the same
        /// sub-name, and disposing it disposes both.
        /// </summary>
        private sealed class NestedDataContainerImp
            : IDataContainerCatalog,
              IDisposable
        {
            private readonly IDataContainer m_userDataContainer;
            private readonly IDataContainer m_systemDataContainer;

            public NestedDataContainerImp(
                IDataContainerCatalog dataContainerCatalog,
                string subContainerName)
            {
                Check.NotNull(dataContainerCatalog, nameof(dataContainerCatalog));
                Check.NotEmpty(subContainerName, nameof(subContainerName));

                m_userDataContainer = dataContainerCatalog.UserDataContainer.Open(subContainerName);

                // A read-only parent system container is opened through
                // IDataContainerReader.OpenReadOnly; otherwise Open is used.
                m_systemDataContainer = dataContainerCatalog.SystemDataContainer.IsReadOnly
                    ? ((IDataContainerReader)dataContainerCatalog.SystemDataContainer).OpenReadOnly(subContainerName)
                    : dataContainerCatalog.SystemDataContainer.Open(subContainerName);
            }

            public IDataContainer UserDataContainer => m_userDataContainer;
            public IDataContainer SystemDataContainer => m_systemDataContainer;

            /// <summary>
            /// Both casts require the opened containers to implement IDisposable.
            /// </summary>
            public void Dispose()
            {
                ((IDisposable)UserDataContainer).Dispose();
                ((IDisposable)SystemDataContainer).Dispose();
            }
        }

        #endregion NestedDataContainerImp
    }
}
