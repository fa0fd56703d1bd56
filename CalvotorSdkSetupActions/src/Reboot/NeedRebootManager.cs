/*
 * Records that a reboot is needed as an empty marker file named need_reboot in the folder given by
 * the ExecutionFolder property, and reports the flag by checking whether that file exists.
 */
using System;
using System.IO.Abstractions;

namespace Calvotor.Sdk.Setup.Actions.Reboot
{
    internal class NeedRebootManager : INeedRebootProvider, INeedRebootSetter
    {
        private const string FileName = "need_reboot";

        private readonly ILogger _logger;
        private readonly IPropertiesResolver _propertiesResolver;
        private readonly IFileSystem _fileSystem;

        public NeedRebootManager(ILogger logger, IPropertiesResolver propertiesResolver, IFileSystem fileSystem)
        {
            _logger = logger;
            _propertiesResolver = propertiesResolver;
            _fileSystem = fileSystem;
        }

        public bool NeedReboot
        {
            get
            {
                var executionFolder = _propertiesResolver["ExecutionFolder"];
                if (string.IsNullOrEmpty(executionFolder))
                {
                    // Without that property there is nowhere to look, so the flag reads as not
                    // set.
                    return false;
                }

                return _fileSystem.File.Exists(_fileSystem.Path.Combine(executionFolder, FileName));
            }
        }

        public void SetNeedReboot()
        {
            // Setting is idempotent: an existing marker is left alone.
            if (NeedReboot)
            {
                return;
            }

            var executionFolder = _propertiesResolver["ExecutionFolder"];
            if (string.IsNullOrEmpty(executionFolder))
            {
                throw new InvalidOperationException("The execution folder is not initialized");
            }

            // The created stream is disposed at once, leaving an empty file that nothing holds
            // open.
            using var _ = _fileSystem.File.Create(_fileSystem.Path.Combine(executionFolder, FileName));
            _logger.Log("Need reboot has been set");
        }
    }
}
