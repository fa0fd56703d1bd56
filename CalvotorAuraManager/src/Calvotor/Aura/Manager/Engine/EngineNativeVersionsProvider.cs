/*
 * Mirrors six version strings from a native registry key and keeps them in step with the engine
 * installation state. Initialize subscribes to installation changes and opens or closes the key to
 * match. While the key is open, its value-change notifications trigger a re-read of all six
 * values. Values are updated under one lock, and VersionsChanged is raised once, after the lock is
 * released, whenever any value differed. When the engine is uninstalled or the key cannot be
 * opened, every version becomes null. Dispose removes both subscriptions and closes the key.
 */
#pragma warning disable 1591

namespace Calvotor.Aura.Manager.Engine
{
    using System;
    using System.Collections.Generic;
    using Calvotor.Aura.Manager.State;
    using Foundation.Annotations;
    using Foundation.Common;
    using Foundation.Common.Data;
    using Foundation.Common.Data.Persistence;
    using Foundation.Common.Data.Persistence.Registry;
    using Foundation.Composition;
    using Microsoft.Extensions.Logging;

    internal class EngineNativeVersionsProvider : IEngineNativeVersionsProvider, IInitializable, IDisposable
    {
        private readonly ILogger logger;
        private readonly IEngineInstallationProvider engineInstallationProvider;
        private readonly IRegistryDataContainerFactory registryDataContainerFactory;

        private readonly object sync;

        /// <summary>
        /// Null means the key is closed or was never opened. It is read and replaced only under
        /// sync.
        /// </summary>
        private IRegistryDataContainer? container;

        /// <summary>
        /// These fields are written only inside sync by UpdateInstallationValues. The public
        /// getters read them without locking.
        /// </summary>
        private string? productVersion;
        private string? virusVersion;
        private string? databaseVersion;
        private string? updateVersion;
        private string? yrScanVersion;
        private string? mLearnVersion;

        public EngineNativeVersionsProvider(
            ILogger<EngineNativeVersionsProvider> logger,
            IEngineInstallationProvider engineInstallationProvider,
            IRegistryDataContainerFactory registryDataContainerFactory)
        {
            this.sync = new object();
            Check.NotNull(logger, nameof(logger));
            Check.NotNull(engineInstallationProvider, nameof(engineInstallationProvider));
            Check.NotNull(registryDataContainerFactory, nameof(registryDataContainerFactory));

            this.logger = logger;
            this.engineInstallationProvider = engineInstallationProvider;
            this.registryDataContainerFactory = registryDataContainerFactory;
        }

        public event EventHandler? VersionsChanged;

        public string? ProductVersion => this.productVersion;

        public string? VirusVersion => this.virusVersion;

        public string? DatabaseVersion => this.databaseVersion;

        public string? UpdateVersion => this.updateVersion;

        public string? YrScanVersion => this.yrScanVersion;

        public string? MLearnVersion => this.mLearnVersion;

        /// <summary>
        /// Subscribing before the first sync means an installation change arriving right after the
        /// initial read is still handled.
        /// </summary>
        public void Initialize()
        {
            this.engineInstallationProvider.InstallationStateChanged += this.HandleEngineInstallationStateChanged;
            this.UpdateInstallationOpenState();
        }

        public void Dispose()
        {
            this.engineInstallationProvider.InstallationStateChanged -= this.HandleEngineInstallationStateChanged;
            this.CloseNativeRegistry();
        }

        private void HandleEngineInstallationStateChanged(object? sender, EventArgs e)
        {
            this.UpdateInstallationOpenState();
        }

        /// <summary>
        /// Returns true only when the value differs under the default equality comparer. For
        /// example, field "1.0" and value "1.0" return false and leave the field untouched.
        /// </summary>
        private static bool TrySet<TValue>(ref TValue field, TValue value)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            return true;
        }

        /// <summary>
        /// Any state other than Uninstalled opens the key. Values are always re-read afterwards, so
        /// a failed open leaves every version null.
        /// </summary>
        private void UpdateInstallationOpenState()
        {
            if (this.engineInstallationProvider.InstallationState == EngineInstallationState.Uninstalled)
            {
                this.CloseNativeRegistry();
            }
            else
            {
                this.OpenNativeRegistry();
            }

            this.UpdateInstallationValues();
        }

        private void UpdateInstallationValues()
        {
            // The non-short-circuit |= runs all six TrySet calls. For example, if only the virus
            // version differs, every field is still checked and a single event follows.
            var changed = false;
            lock (this.sync)
            {
                if (this.container != null)
                {
                    changed |= TrySet(ref this.productVersion, this.ReadString("product_version"));
                    changed |= TrySet(ref this.virusVersion, this.ReadString("virus_version"));
                    changed |= TrySet(ref this.databaseVersion, this.ReadString("database_version"));
                    changed |= TrySet(ref this.updateVersion, this.ReadString("update_version"));
                    changed |= TrySet(ref this.yrScanVersion, this.ReadString("yr_scan_version"));
                    changed |= TrySet(ref this.mLearnVersion, this.ReadString("mlearn_version"));
                }
                else
                {
                    changed |= TrySet<string?>(ref this.productVersion, null);
                    changed |= TrySet<string?>(ref this.virusVersion, null);
                    changed |= TrySet<string?>(ref this.databaseVersion, null);
                    changed |= TrySet<string?>(ref this.updateVersion, null);
                    changed |= TrySet<string?>(ref this.yrScanVersion, null);
                    changed |= TrySet<string?>(ref this.mLearnVersion, null);
                }
            }

            // The event is raised after the lock is released, so handlers do not run while sync is
            // held.
            if (changed)
            {
                this.VersionsChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Monitor locks are re-entrant, so this lock does not deadlock when called from inside
        /// UpdateInstallationValues. That caller only invokes it while the container is non-null.
        /// An unreadable value is logged and returned as null, which clears that version.
        /// </summary>
        private string? ReadString(string name)
        {
            lock (this.sync)
            {
                if (this.container == null)
                {
                    throw new InvalidOperationException("Native registry is not open");
                }

                if (!this.container.TryRead(name, out string value))
                {
                    this.logger.LogError("Failed to read string value {Name}", name);
                    return null;
                }

                return value;
            }
        }

        private void OpenNativeRegistry()
        {
            lock (this.sync)
            {
                // Already open, so no second handler is attached.
                if (this.container != null)
                {
                    return;
                }

                if (!this.registryDataContainerFactory.TryOpen(@"LocalMachine:SOFTWARE\Dalrotia\Scanner\CORE", true, out this.container))
                {
                    this.logger.LogError("Failed to open native registry node {Path}", @"LocalMachine:SOFTWARE\Dalrotia\Scanner\CORE");
                    return;
                }

                // Any change under the key now triggers a full re-read of the six versions.
                this.container.ValueChanged += this.HandleInstallationRegistryValueChanged;
            }
        }

        private void CloseNativeRegistry()
        {
            lock (this.sync)
            {
                if (this.container == null)
                {
                    return;
                }

                // The handler is detached before disposal, and the field is nulled so a later open
                // can reattach and the next update clears the versions.
                this.container.ValueChanged -= this.HandleInstallationRegistryValueChanged;
                this.container.Dispose();
                this.container = null;
            }
        }

        /// <summary>
        /// Called by the container on any value change. It re-reads everything rather than only the
        /// changed name.
        /// </summary>
        private void HandleInstallationRegistryValueChanged(object? sender, EventArgs e)
        {
            this.UpdateInstallationValues();
        }
    }
}
