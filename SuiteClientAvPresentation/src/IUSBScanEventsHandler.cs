/*
 * Exposes one plain EventHandler event, IsUsbAttached, which carries no custom event data.
 */
using System;

namespace Suite.Client.Av.Presentation
{
    public interface IUSBScanEventsHandler
    {
        event EventHandler IsUsbAttached;
    }
}
