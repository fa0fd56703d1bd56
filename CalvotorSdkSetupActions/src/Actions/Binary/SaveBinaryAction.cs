/*
 * Writes an embedded binary, chosen by the BinaryId property, to disk and records the resulting
 * path in SavedBinaryPath. A bare file name is placed in the folder held in BinaryPath. That
 * folder is created under the temp directory on first use and is reused while BinaryPath keeps its
 * value. A name that already carries a directory is used as given.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using ActionResult = Microsoft.Deployment.WindowsInstaller.ActionResult;

namespace Calvotor.Sdk.Setup.Actions.Actions.Binary
{
    [Export(typeof(ICustomAction))]
    [ExportMetadata("Name", "SaveBinary")]
    sealed class SaveBinaryAction : CustomActionBase
    {
        private readonly IBinaryResolver _binaryResolver;
        private readonly IPropertiesResolver _propertiesResolver;

        public SaveBinaryAction(
            IBinaryResolver binaryResolver,
            IPropertiesResolver propertiesResolver,
            ILogger logger)
            : base(logger, propertiesResolver)
        {
            _binaryResolver = binaryResolver;
            _propertiesResolver = propertiesResolver;
        }


        protected override ActionResult ExecuteCore()
        {
            if (
                !TryGetProperty("BinaryId", out string id) ||
                !TryGetProperty("BinaryName", out string binaryName)
            )
            {
                return ActionResult.Failure;
            }

            // True only when the name has no directory part: "tool.exe" is placed under
            // BinaryPath, while "C:\out\tool.exe" gives "tool.exe", fails the test and is passed
            // through unchanged.
            if (string.Equals(Path.GetFileName(binaryName), binaryName, StringComparison.OrdinalIgnoreCase))
            {
                if (string.IsNullOrWhiteSpace(_propertiesResolver["BinaryPath"]))
                {
                    _propertiesResolver["BinaryPath"] = Path.Combine(
                        Path.GetTempPath(),
                        Guid.NewGuid().ToString("B"));
                }

                string directoryPath = _propertiesResolver["BinaryPath"];
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                binaryName = Path.Combine(directoryPath, binaryName);
            }

            Logger.Log("Saving binary to path: {0} ...", binaryName);

            // The resolver receives the full target path and returns the path that was actually
            // written, which later actions read from SavedBinaryPath.
            string filePath = _binaryResolver.Resolve(id, binaryName);

            _propertiesResolver["SavedBinaryPath"] = filePath;

            return ActionResult.Success;
        }
    }
}
