namespace Foundation.Common.Web
{
    /// <summary>
    /// Keys of the value providers the HTTP channels follow.
    /// </summary>
    public static class ValueKeys
    {
        public static class Connectivity
        {
            /// <summary>
            /// True while the traffic goes through a tunnel, so open connections must be dropped.
            /// </summary>
            public const string TrafficDiverted = "Connectivity.TrafficDiverted";
        }
    }
}
