namespace Backend.UserApi.Constants
{
    /// <summary>
    /// Field names of the device data sent with login and other requests.
    /// </summary>
    public static class DeviceDataKey
    {
        /// <summary>
        /// These strings are the field names on the wire, so changing a value changes what the
        /// server receives.
        /// </summary>
        public const string AccessToken = "access_token";
        public const string AuthenticationMethod = "auth_method";
        public const string CarrierId = "carrier_id";
        public const string Country = "country";
        public const string DeviceId = "device_id";
        public const string DeviceName = "device_name";
        public const string DeviceType = "device_type";
        public const string Email = "email";
        public const string Idfa = "idfa";
        public const string Language = "language";
        public const string Mcc = "mcc";
        public const string Mnc = "mnc";
        public const string Tz = "tz";
    }
}
