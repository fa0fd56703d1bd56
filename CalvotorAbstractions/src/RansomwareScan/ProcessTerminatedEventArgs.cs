/*
 * Immutable event data pairing a threat identifier with an executable path; neither value is
 * checked, so the path may be null.
 */
using System;

namespace Calvotor.Abstractions.RansomwareScan
{
  public class ProcessTerminatedEventArgs : EventArgs
  {
    private readonly Guid   m_threatId;
    private readonly String m_executablePath;

    public ProcessTerminatedEventArgs(Guid threatId, String executablePath)
    {
      m_threatId       = threatId;
      m_executablePath = executablePath;
    }

    public Guid ThreatId => m_threatId;

    public String ExecutablePath => m_executablePath;
  }
}
