/*
 * Gives platform notification managers shared plumbing: each new builder comes from the factory
 * and is then passed through the registered auto-builders, a silent switch suppresses showing, and
 * subclasses raise the activation event. Derived classes do the platform work through the abstract
 * members, and ShowNotificationCore runs only after ShowNotification's null and silent checks.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;

namespace Foundation.SystemNotifications.Base
{
    public abstract class SystemNotificationManagerBase : ISystemNotificationManager
    {
        public abstract bool? WasCurrentProcessActivatedFromNotification();

        #region Constructor

        protected SystemNotificationManagerBase(ISystemNotificationFactory notificationFactory)
        {
            _notificationFactory = Check.NotNull(notificationFactory, nameof(notificationFactory));
            _systemNotificationAutoBuilders = new List<ISystemNotificationAutoBuilder>();
        }

        #endregion

        #region ISystemNotificationManager Impl

        public event EventHandler<SystemNotificationActivatedEventArgs> OnActivated;

        private protected void RaiseOnActivated(SystemNotificationActivatedEventArgs args)
        {
            // With no subscribers the null-conditional skips the call, so raising is harmless.
            OnActivated?.ChainInvoke(this, args);
        }

        public bool IsSilent { get; set; }

        public ISystemNotificationBuilder CreateNotificationBuilder()
        {
            // Passing this lets the builder refer back to this manager.
            var builder = _notificationFactory.CreateNotificationBuilder(this);
            // Auto-builders run in list order on the same builder, so each sees changes made by
            // the ones before it.
            foreach (var systemNotificationAutoBuilder in _systemNotificationAutoBuilders)
            {
                systemNotificationAutoBuilder.Build(builder);
            }
            return builder;
        }

        /// <summary>
        /// This exposes the live list itself, so entries added through the interface apply to every
        /// later CreateNotificationBuilder call.
        /// </summary>
        IList<ISystemNotificationAutoBuilder> ISystemNotificationManager.SystemNotificationAutoBuilders => _systemNotificationAutoBuilders;

        public abstract bool UpdateNotification(ISystemNotification notification, NotificationData data);

        public abstract void RemoveNotification(string tag, string group = null);

        public abstract void RemoveNotifications(string group);

        public abstract void ClearNotifications();

        public void ShowNotification(ISystemNotification notification)
        {
            Check.NotNull(notification, nameof(notification));

            // When silent, the notification is dropped, not queued, and no error is raised.
            if (IsSilent)
            {
                // Silent, don't notify
                return;
            }

            ShowNotificationCore(notification);
        }

        protected abstract void ShowNotificationCore(ISystemNotification notification);

        #endregion

        #region Fields
        
        private readonly ISystemNotificationFactory _notificationFactory;
        private readonly IList<ISystemNotificationAutoBuilder> _systemNotificationAutoBuilders;

        #endregion
    }
}
