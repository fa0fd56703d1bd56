/*
 * Declares payload-free MergeStarted and MergeCompleted events, so listeners can bracket the work
 * done between them.
 */
using System;

namespace Calvotor.Aura.Manager.Update.EngineUpdater
{
	internal interface IAuraEngineUpdateMerger
	{
		event EventHandler MergeStarted;

		event EventHandler MergeCompleted;
	}
}
