/*
 * Applies a downloaded update by running the engine merge and restarting the scanner, with
 * platform scan tasks paused around the restart. MergeUpdate picks one of two sequences by update
 * type: a database update merges while the scanner keeps running and only then restarts it,
 * whereas a patch or combined update stops the scanner before merging. Both sequences use nested
 * finally blocks so scan tasks are resumed even when a step throws. Any exception is logged as a
 * merge failure and rethrown to the caller.
 */
using Microsoft.Extensions.Logging;
using Calvotor.Aura.Communicator.Communication;
using Calvotor.Aura.Communicator.Communication.Models;
using Calvotor.Aura.Communicator.Models;
using System;
using static Foundation.Annotations.Check;

namespace Calvotor.Aura.Communicator.Services
{
    internal class UpdateMergeService : IUpdateMergeService
    {
        private readonly ICommunicationService _communicationService;
        private readonly IScanServiceControls _scanServiceControls;
        private readonly ILogger _logger;

        public UpdateMergeService(ICommunicationService communicationService, IScanServiceControls scanServiceControls, ILogger<UpdateMergeService> logger)
        {
            NotNull(communicationService, nameof(communicationService));
            NotNull(scanServiceControls, nameof(scanServiceControls));
            NotNull(logger, nameof(logger));

            _communicationService = communicationService;
            _scanServiceControls = scanServiceControls;
            _logger = logger;
        }

        /// <summary>
        /// Any value other than Db, Patch or DbPatch throws ArgumentOutOfRangeException before
        /// anything is logged or paused.
        /// </summary>
        public void MergeUpdate(UpdateMergeType mergeType)
        {
            switch (mergeType)
            {
                case UpdateMergeType.Db:
                    DbMerge(mergeType);
                    return;

                case UpdateMergeType.Patch:
                case UpdateMergeType.DbPatch:
                    PatchMerge(mergeType);
                    return;

                default:
                    throw new ArgumentOutOfRangeException(nameof(mergeType), mergeType, null);
            }
        }

        private void DbMerge(UpdateMergeType e)
        {
            _logger.LogInformation("{0}: {1}", nameof(UpdateMergeType), e);
            try
            {
                // The merge runs before the pause, so the pause covers only the scanner restart;
                // if DeinitializeScanner throws, InitializeScanner is skipped but
                // ResumePlatformTasks still runs.
                DbMerge();

                PausePlatformTasks();
                try
                {
                    DeinitializeScanner();
                    InitializeScanner();
                }
                finally
                {
                    ResumePlatformTasks();
                }
            }
            catch (Exception ex)
            {
                LogMergeFailed(ex);
                throw;
            }
        }

        /// <summary>
        /// Patch and DbPatch share this path, which stops the scanner before the merge instead of
        /// after it.
        /// </summary>
        private void PatchMerge(UpdateMergeType e)
        {
            _logger.LogInformation("{0}: {1}", nameof(UpdateMergeType), e);
            try
            {
                PausePlatformTasks();
                try
                {
                    DeinitializeScanner();
                    try
                    {
                        // The inner finally means a failing merge still reinitializes the scanner
                        // before tasks resume; if DeinitializeScanner itself throws, this try is
                        // never entered and the scanner is not reinitialized.
                        DbMerge();
                    }
                    finally
                    {
                        InitializeScanner();
                    }
                }
                finally
                {
                    ResumePlatformTasks();
                }
            }
            catch (Exception ex)
            {
                LogMergeFailed(ex);
                throw;
            }
        }

        private void DbMerge()
        {
            _logger.LogTrace("{method}", nameof(DbMerge));
            // The status returned by StartMergeProcess only goes to the trace log; nothing here
            // raises an error from its value.
            var status = _communicationService.StartMergeProcess();
            _logger.LogTrace("{0}: {1}", nameof(DbMerge), status);
        }

        private void PausePlatformTasks()
        {
            _logger.LogTrace("{method}", nameof(PausePlatformTasks));
            _scanServiceControls.Pause();
        }

        private void ResumePlatformTasks()
        {
            _logger.LogTrace("{method}", nameof(ResumePlatformTasks));
            _scanServiceControls.Resume();
        }

        private void InitializeScanner()
        {
            _logger.LogTrace("{0}: Called.", nameof(_communicationService.InitializeScanner));
            _communicationService.InitializeScanner();
        }

        private void DeinitializeScanner()
        {
            _logger.LogTrace("{0}: Called.", nameof(_communicationService.DeinitializeScanner));
            _communicationService.DeinitializeScanner();
        }

        private void LogMergeFailed(Exception e)
        {
            _logger.LogError(e, "{0}: Failed", nameof(UpdateMergeStatus));
        }
    }
}
