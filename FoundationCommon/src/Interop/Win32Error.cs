namespace Foundation.Common.Interop
{
    /// <summary>
    /// System error codes (winerror.h) the product tells apart.
    /// </summary>
    public enum Win32Error
    {
        ERROR_NO_DATA = 232,
        ERROR_SERVICE_NOT_ACTIVE = 1062,
        ERROR_NOT_FOUND = 1168,
        ERROR_INVALID_STATE = 5023,
    }
}
