/*
 * Immutable event data for a detected threat, tying an identifier to a file and the malware found
 * in it.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;

namespace Calvotor.Abstractions.Scanner
{
  public class ThreatDetectedEventArgs : EventArgs
  {
    private readonly Guid                       m_threatId;
    private readonly AvFileInfo                 m_fileInfo;
    private readonly IReadOnlyCollection<AvMalwareInfo> m_malwareInfo;

    public ThreatDetectedEventArgs(Guid threatId, AvFileInfo fileInfo, IReadOnlyCollection<AvMalwareInfo> malwareInfo)
    {
      m_threatId   = threatId;
      // The file and the malware collection pass through Check guards, while the threat identifier
      // is stored exactly as given.
      m_fileInfo   = Check.NotNull(fileInfo, nameof(fileInfo));
      m_malwareInfo = Check.NotEmpty(malwareInfo, nameof(malwareInfo));
    }

    public Guid ThreatId => m_threatId;

    public AvFileInfo FileInfo => m_fileInfo;

    public IReadOnlyCollection<AvMalwareInfo> MalwareInfo => m_malwareInfo;
  }
}
