/*
 * Hands out child containers under one parent registry key and shares one RegistryDataContainer
 * per child name among every caller that asks for it. Each request returns a new wrapper around a
 * reference-counted container. Disposing a wrapper releases one reference, and when the count
 * reaches zero the shared container raises Disposed, drops out of the pool's dictionary and closes
 * its key. Writable and read-only children are tracked in separate dictionaries, each also used as
 * the lock for its own counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using Foundation.Annotations;
using Microsoft.Win32;
using RegistryKey = Microsoft.Win32.RegistryKey;

namespace Foundation.Common.Data.Persistence.Registry
{
    internal sealed class ChildRegistryDataContainerPool : IDisposable
    {
        /// <summary>
        ///      オープン中の書き込み可能なチャイルドコンテナ管理辞書。
        /// </summary>
        private readonly Dictionary<string, ReferenceCountedDataContainer> containers_;

        /// <summary>
        ///      親となるレジストリキー。
        /// </summary>
        private readonly IRegistryKey parentRegistryKey_;

        /// <summary>
        /// Passed to every RegistryDataContainer this pool creates.
        /// </summary>
        private readonly IRegistryWatchPool registryWatchPool_;

        /// <summary>
        ///      オープン中の読み取り専用のチャイルドコンテナ管理辞書。
        /// </summary>
        private readonly Dictionary<string, ReferenceCountedDataContainer> readOnlyContainers_;

        public ChildRegistryDataContainerPool(IRegistryKey parentRegistryKey, IRegistryWatchPool registryWatchPool)
        {
            containers_ = new Dictionary<string, ReferenceCountedDataContainer>();
            readOnlyContainers_ = new Dictionary<string, ReferenceCountedDataContainer>();

            Check.NotNull(parentRegistryKey, nameof(parentRegistryKey));
            Check.NotNull(registryWatchPool, nameof(registryWatchPool));

            parentRegistryKey_ = parentRegistryKey;
            registryWatchPool_ = registryWatchPool;
        }


        /// <summary>
        ///      指定したコンテナ名を持つチャイルドコンテナを取得する。
        /// </summary>
        /// <returns>
        ///      見つかったコンテナ。
        /// </returns>
        /// <param name="container">
        ///      取得したい子孫のコンテナ名。
        /// </param>
        public IRegistryDataContainer GetOrCreateChild(string container)
        {
            // The same dictionary object is the lock used by the counted containers' Dispose and
            // by the removal handler. Lookup, creation, AddReference and removal therefore never
            // interleave.
            lock (containers_)
            {
                ReferenceCountedDataContainer referenceCountedDataContainer;

                if (!containers_.TryGetValue(container, out referenceCountedDataContainer))
                {
                    // A new container starts with a count of 1, so the first caller's reference is
                    // counted without calling AddReference.
                    referenceCountedDataContainer = CreateReferenceCountedDataContainer(container);

                    containers_.Add(container, referenceCountedDataContainer);
                }
                else
                {
                    referenceCountedDataContainer.AddReference();
                }

                // Each caller gets its own wrapper. For example, two calls for "A" leave the count
                // at 2; disposing the first wrapper brings it to 1, and disposing the second
                // brings it to 0, which removes "A". A later call then creates a fresh container.
                return
                    new ReferenceCountedDataContainerWrapper(referenceCountedDataContainer);
            }
        }

        /// <summary>
        /// Same flow as GetOrCreateChild over the read-only dictionary; it throws
        /// InvalidOperationException if the child key cannot be opened.
        /// </summary>
        public IRegistryDataContainer GetOrCreateReadOnlyChild(string container)
        {
            lock (readOnlyContainers_)
            {
                ReferenceCountedDataContainer referenceCountedDataContainer;

                if (!readOnlyContainers_.TryGetValue(container, out referenceCountedDataContainer))
                {
                    referenceCountedDataContainer = CreateReadOnlyReferenceCountedDataContainer(container);

                    readOnlyContainers_.Add(container, referenceCountedDataContainer);
                }
                else
                {
                    referenceCountedDataContainer.AddReference();
                }

                return
                    new ReferenceCountedDataContainerWrapper(referenceCountedDataContainer);
            }
        }

        /// <summary>
        /// Closes every child regardless of how many references are still outstanding.
        /// </summary>
        public void Dispose()
        {
            DisposeAll(containers_);
            DisposeAll(readOnlyContainers_);
        }

        private static void DisposeAll(Dictionary<string, ReferenceCountedDataContainer> containers)
        {
            lock (containers)
            {
                // The list is copied first because DisposeForce fires the handler that removes the
                // entry from this same dictionary. The handler's lock is taken again on the same
                // thread, which Monitor allows.
                foreach (var e in containers.Values.ToArray())
                {
                    e.DisposeForce();
                }
            }
        }

        private ReferenceCountedDataContainer CreateReferenceCountedDataContainer(string container)
        {
            // Opens the child key for writing, creating it if needed.
            var childRegistryKey = parentRegistryKey_.CreateSubKey(container, RegistryKeyPermissionCheck.ReadWriteSubTree);

            // The third argument is false here and true in the read-only path. The dictionary is
            // passed in as the lock object for reference counting.
            var created =
                new ReferenceCountedDataContainer(
                    new RegistryDataContainer(registryWatchPool_, childRegistryKey, false), containers_);

            // Declared as null first so the lambda can refer to itself and unsubscribe.
            EventHandler? onDisposed = null;
            onDisposed =
                (sender, e) =>
                {               
                    // Unsubscribing means a second DisposeForce on this instance cannot remove a
                    // newer container registered later under the same name.
                    created.Disposed -= onDisposed;

                    lock (containers_)
                    {
                        containers_.Remove(container);
                    }
                };
            created.Disposed += onDisposed;

            return created;
        }

        private ReferenceCountedDataContainer CreateReadOnlyReferenceCountedDataContainer(string container)
        {
            // 親コンテナからオープンする子コンテナが存在しないのに参照すると、親・子・親のレジストリキーが「開いた」状態で残ってしまう。
            // 例外が発生することにより問題の発見を促す。
            IRegistryKey childRegistryKey = parentRegistryKey_.OpenSubKey(container, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
            // Nothing has been added to the dictionary yet, so throwing here leaves the pool
            // unchanged.
            if (childRegistryKey == null)
            {
                throw new InvalidOperationException($"{parentRegistryKey_.Name}に存在しない{container}が指定されました");
            }

            var created =
                new ReferenceCountedDataContainer(
                    new RegistryDataContainer(registryWatchPool_, childRegistryKey, true), readOnlyContainers_);

            EventHandler? onDisposed = null;
            onDisposed =
                (sender, e) =>
                {                                  
                    created.Disposed -= onDisposed;

                    lock (readOnlyContainers_)
                    {
                        readOnlyContainers_.Remove(container);
                    }
                };
            created.Disposed += onDisposed;

            return created;
        }

        /// <summary>
        /// The single shared container behind every wrapper for one child name. It keeps the count
        /// of live wrappers and closes the registry container when the count drops to zero.
        /// </summary>
        private class ReferenceCountedDataContainer : IRegistryDataContainer
        {
            private readonly IRegistryDataContainer dataContainer_;

            private readonly object lockedObject_;

            private int referenceCount_ = 1;

            private event EventHandler? Disposed_;

            public ReferenceCountedDataContainer(IRegistryDataContainer dataContainer, object lockedObject)
            {
                dataContainer_ = dataContainer;
                lockedObject_ = lockedObject;
            }

            //----------------------
            //IRegistryDataContainer
            //----------------------

            public event EventHandler? ValueChanged
            {
                add { dataContainer_.ValueChanged += value; }
                remove { dataContainer_.ValueChanged -= value; }
            }

            public event EventHandler? Disposed
            {
                add { Disposed_ += value; }
                remove { Disposed_ -= value; }
            }

            public bool IsReadOnly =>
                dataContainer_.IsReadOnly;

            public void Delete(string childKey)
            {
                dataContainer_.Delete(childKey);
            }

            /// <summary>
            /// Runs under the pool's dictionary lock, so a concurrent GetOrCreate for this name
            /// either finds the entry and raises the count before this decrement, or runs after
            /// removal and creates a new container.
            /// </summary>
            public void Dispose()
            {
                lock (lockedObject_)
                {
                    --referenceCount_;

                    if (referenceCount_ != 0)
                    {
                        return;
                    }

                    DisposeForce();

                    GC.SuppressFinalize(this);
                }
            }

            /// <summary>
            /// Does not look at the count. Disposed is raised first, so the entry leaves the pool
            /// before the underlying registry container is disposed.
            /// </summary>
            public void DisposeForce()
            {
                Disposed_?.Invoke(this, EventArgs.Empty);

                dataContainer_.Dispose();
            }

            public IEnumerable<string> EnumerateContainers() =>
                dataContainer_.EnumerateContainers();

            public IEnumerable<string> EnumerateValues() =>
                dataContainer_.EnumerateValues();

            public IDataContainer Open(string container) =>
                dataContainer_.Open(container);

            public IDataContainer OpenReadOnly(string container) =>
                dataContainer_.OpenReadOnly(container);

            public bool TryRead(string key, Type targetType, out object? value) =>
                dataContainer_.TryRead(key, targetType, out value);

            public void Write(string key, object value) =>
                dataContainer_.Write(key, value);

            public void AddReference()
            {
                lock (lockedObject_)
                {
                    ++referenceCount_;
                }
            }
        }


        /// <summary>
        /// One per caller. It forwards everything to the shared counted container and only adds a
        /// guard so that this caller's reference is released at most once.
        /// </summary>
        private class ReferenceCountedDataContainerWrapper : IRegistryDataContainer
        {
            private readonly IRegistryDataContainer dataContainer_;

            private bool didDispose_;


            public ReferenceCountedDataContainerWrapper(IRegistryDataContainer dataContainer)
            {
                dataContainer_ = dataContainer;
            }

            //----------------------
            //IRegistryDataContainer
            //----------------------

            public event EventHandler ValueChanged
            {
                add { dataContainer_.ValueChanged += value; }
                remove { dataContainer_.ValueChanged -= value; }
            }

            public bool IsReadOnly =>
                dataContainer_.IsReadOnly;

            public void Delete(string childKey)
            {
                dataContainer_.Delete(childKey);
            }

            public void Dispose()
            {
                // Repeated Dispose calls on the same wrapper do nothing, so one caller cannot
                // decrement the shared count twice.
                if (didDispose_)
                {
                    return;
                }

                dataContainer_.Dispose();

                // The flag is set only after the inner Dispose returns, so if that call throws, a
                // later Dispose tries again.
                didDispose_ = true;
            }

            public IEnumerable<string> EnumerateContainers() =>
                dataContainer_.EnumerateContainers();

            public IEnumerable<string> EnumerateValues() =>
                dataContainer_.EnumerateValues();

            public IDataContainer Open(string container) =>
                dataContainer_.Open(container);

            public IDataContainer OpenReadOnly(string container) =>
                dataContainer_.OpenReadOnly(container);

            public bool TryRead(string key, Type targetType, out object? value) =>
                dataContainer_.TryRead(key, targetType, out value);

            public void Write(string key, object value) =>
                dataContainer_.Write(key, value);
        }
    }
} // namespace Foundation.Common.Data.Persistence.Registry
