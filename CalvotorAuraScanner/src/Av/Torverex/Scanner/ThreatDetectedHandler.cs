/*
 * Delegate signature for threat detections: threat id, file info and malware collection.
 */
using System;
using System.Collections.Generic;
using Calvotor.Abstractions;

namespace Calvotor.Aura.Scanner
{
	delegate void ThreatDetectedHandler(Guid threatId, AvFileInfo fileInfo, IReadOnlyCollection<AvMalwareInfo> malwares);
}
