/*
 * Lets callers set the product's expiration as an absolute time with offset.
 */
using System;

namespace Calvotor.Wsc;

public interface IWscProductExpirationControl
{
    void SetExpirationTime(DateTimeOffset expirationTime);
}
