/*
 * Offers the TornetorDetected event and a method that reports a Tornetor installation.
 */
using System;

namespace Foundation.Installer.Bootstrapper;

public interface INotifyTornetorUpdate
{
  event EventHandler TornetorDetected;

  void ReportTornetorInstallation();
}
