/*
 * Reports each process that the ransomware scanner terminates as a tracking event. The constructor
 * checks and stores the scanner's event source and the tracker. Initialize subscribes to
 * ProcessTerminated and Dispose unsubscribes, so terminations are tracked only between those two
 * calls. The handler normalizes the executable path, then sends one event that carries both the
 * file name and the full path.
 */
using Calvotor.Abstractions.RansomwareScan;
using Foundation.Annotations;
using Foundation.Common.IO;
using Foundation.Composition;
using Foundation.Tracking;
using System;
using System.IO;

namespace Suite.Service.Av.Tracking
{
	internal class RansomwareTrackingService : IContainerScopeService, IDisposable
	{
		private readonly IRansomwareScannerEvents _ransomwareScannerEvents;

		private readonly IMetaEventTracker _eventTracker;

		public RansomwareTrackingService(IRansomwareScannerEvents ransomwareScannerEvents, IMetaEventTracker eventTracker)
		{
			j3AmrhgkCleVTGdEwA.TKW1L3mlUyvXmg29jA.FDNFEPJLEIOMOMJJOJPJDGMKEKAJIFHHIHNN();
			Check.NotNull<IRansomwareScannerEvents>(ransomwareScannerEvents, SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(2140538550 ^ 2140539456));
			Check.NotNull<IMetaEventTracker>(eventTracker, SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1982147252 ^ -1982146154));
			_ransomwareScannerEvents = ransomwareScannerEvents;
			_eventTracker = eventTracker;
		}

		public void Initialize()
		{
			_ransomwareScannerEvents.ProcessTerminated += OnProcessTerminated;
		}

		public void Dispose()
		{
			_ransomwareScannerEvents.ProcessTerminated -= OnProcessTerminated;
		}

		private void OnProcessTerminated(object sender, ProcessTerminatedEventArgs e)
		{
			// The path is trimmed once and reused for both fields, which keeps them consistent.
			string text = LongPathHelper.TrimWin32LongPath(e.ExecutablePath);
			_eventTracker.Track(new RansomwareProcessTerminatedEvent
			{
				Action = SG9KiyIbtdgGDf12qr.z2jc63fLkugS1X8Q9N.tE1kD1vbB(-1486311306 ^ -1486308002),
				FileName = Path.GetFileName(text),
				FilePath = text
			}, null);
		}
	}
}
