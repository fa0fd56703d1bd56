using System;
using System.Runtime.Serialization;
using Foundation.Common;

namespace Foundation.Vpn.BandwidthLimit
{
    /// <summary>
    /// Bytes received and sent through the VPN in one period (a day).
    /// </summary>
    [DataContract]
    [Serializable]
    public sealed class UserTrafficStatistics
    {
        public UserTrafficStatistics(DateTime date, long rx, long tx)
        {
            Date = date;
            Rx = rx;
            Tx = tx;
        }

        [DataMember]
        public DateTime Date { get; private set; }

        [DataMember]
        public long Rx { get; private set; }

        [DataMember]
        public long Tx { get; private set; }
    }

    /// <summary>
    /// The user's VPN traffic, grouped by day.
    /// </summary>
    public interface IUserTrafficService
    {
        event EventHandler<ValueEventArgs<UserTrafficStatistics[]>> TrafficStatisticsChanged;

        UserTrafficStatistics[] GetGroupedTrafficStatistics();
    }
}
