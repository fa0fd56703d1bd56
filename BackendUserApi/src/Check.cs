/*
 * Throws ArgumentNullException naming the parameter when a value is null, and otherwise returns.
 */
namespace Backend.UserApi;

using System;

internal static class Check
{
    internal static void NotNull<T>(T value, string parameterName)
    {
        if (value == null)
        {
            throw new ArgumentNullException(parameterName);
        }
    }
}
