/*
 * Holds the default answers for which wireless notification categories get raised. Each getter
 * returns a constant, and all are virtual, so a subclass can override a single flag.
 */
namespace Foundation.Networking.Wireless
{
    public class DefaultWlanServiceConfiguration : IWlanServiceConfiguration
    {
        public virtual bool RaiseOneXNotifications { get { return false; } }
        /// <summary>
        /// The only category enabled by default; every other getter here returns false.
        /// </summary>
        public virtual bool RaiseACMNotifications { get { return true; } }
        public virtual bool RaiseMSMNotifications { get { return false; } }
        public virtual bool RaiseSecurityNotifications { get { return false; } }
        public virtual bool RaiseIHVNotifications { get { return false; } }
        public virtual bool RaiseHnwkNotifications { get { return false; } }
        public virtual bool RaiseWFDNotifications { get { return false; } }
        public virtual bool RaiseDeviceServiceNotifications { get { return false; } }
    }
}
