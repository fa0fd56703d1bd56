/*
 * Exception type whose three constructors forward the message and inner exception unchanged to
 * System.Exception.
 */
using System;

namespace Foundation.AuraPlatform.Auth.Exceptions;

public class JwtClaimNotFoundException : Exception
{
    public JwtClaimNotFoundException()
    {
    }

    public JwtClaimNotFoundException(string message)
        : base(message)
    {
    }

    public JwtClaimNotFoundException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
