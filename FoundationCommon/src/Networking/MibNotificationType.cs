namespace Foundation.Common.Networking
{
    /// <summary>
    /// The kind of change a MIB notification reports (MIB_NOTIFICATION_TYPE). Each kind is known
    /// under three names, as the callers spell it.
    /// </summary>
    public enum MibNotificationType
    {
        MibParameterNotification = 0,
        ParameterNotification = MibParameterNotification,
        ParameterChange = MibParameterNotification,

        MibAddInstance = 1,
        AddInstance = MibAddInstance,
        Add = MibAddInstance,

        MibDeleteInstance = 2,
        DeleteInstance = MibDeleteInstance,
        Delete = MibDeleteInstance,

        MibInitialNotification = 3,
        InitialNotification = MibInitialNotification,
        Initial = MibInitialNotification
    }
}
