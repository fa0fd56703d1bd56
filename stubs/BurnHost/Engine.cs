// Stand-in for the WiX Burn engine (burn.exe's native core), on its managed interface
// IBootstrapperEngine: its variables and log, and its Detect, Plan and Apply phases over the
// bundle's chain, each queued to the engine thread and reported back through the application's
// IBootstrapperApplication callbacks. Packages are not carried out: a package is "installed" by
// recording it in the bundle's registration.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnHost
{
    internal sealed class Engine : MarshalByRefObject, IBootstrapperEngine
    {
        private const int NotFound = unchecked((int)0x80070490); // E_NOTFOUND
        private const int MoreData = unchecked((int)0x800700EA); // HRESULT_FROM_WIN32(ERROR_MORE_DATA)
        private const int UserExit = unchecked((int)0x80070642); // HRESULT_FROM_WIN32(ERROR_INSTALL_USEREXIT)

        private readonly Bundle _bundle;
        private readonly Registration _registration;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly ConcurrentDictionary<string, object> _variables = new ConcurrentDictionary<string, object>(StringComparer.Ordinal);
        private readonly Dictionary<string, PackageState> _detected = new Dictionary<string, PackageState>();
        private readonly List<(Package Package, RequestState Requested, ActionState Execute)> _plan = new List<(Package, RequestState, ActionState)>();
        private readonly Dictionary<string, string> _localSources = new Dictionary<string, string>();
        private IBootstrapperApplication? _application;
        private LaunchAction _plannedAction;
        private int _exitCode;

        public Engine(Bundle bundle, Registration registration)
        {
            _bundle = bundle;
            _registration = registration;
        }

        public override object? InitializeLifetimeService() => null;

        /// <summary>
        /// The variables Burn sets for every bundle that the application reads.
        /// </summary>
        public void SetBuiltInVariables(string originalSource, string bundleTempFolder)
        {
            _variables["WixBundleName"] = _bundle.DisplayName;
            _variables["WixBundleOriginalSource"] = originalSource;
            _variables["WixBundleInstalled"] = _registration.IsRegistered ? 1L : 0L;
            _variables["TempBundleFolder"] = bundleTempFolder;
        }

        /// <summary>
        /// Starts the application and serves its requests on this thread until it quits; then
        /// tells it of the shutdown.
        /// </summary>
        public int Run(IBootstrapperApplication application)
        {
            _application = application;
            application.OnStartup();
            foreach (var request in _queue.GetConsumingEnumerable())
            {
                request();
            }

            application.OnShutdown();
            return _exitCode;
        }

        public void Log(LogLevel level, string wzMessage) => Console.WriteLine($"[{level}] {wzMessage}");

        public void Detect(IntPtr hwndParent) => _queue.Add(DetectPhase);

        public void Plan(LaunchAction action) => _queue.Add(() => PlanPhase(action));

        public void Apply(IntPtr hwndParent) => _queue.Add(ApplyPhase);

        public void Quit(int dwExitCode) => _queue.Add(() =>
        {
            _exitCode = dwExitCode;
            _queue.CompleteAdding();
        });

        private void DetectPhase()
        {
            var installed = _registration.ReadInstalledPackages();
            if (_application!.OnDetectBegin(_registration.IsRegistered, _bundle.Packages.Count) == Result.Cancel)
            {
                _application.OnDetectComplete(UserExit);
                return;
            }

            foreach (var package in _bundle.Packages)
            {
                _application.OnDetectPackageBegin(package.Id);
                _detected[package.Id] = installed.Contains(package.Id) ? PackageState.Present : PackageState.Absent;
                _application.OnDetectPackageComplete(package.Id, 0, _detected[package.Id]);
            }

            _application.OnDetectComplete(0);
        }

        private void PlanPhase(LaunchAction action)
        {
            _plannedAction = action;
            _plan.Clear();
            if (_application!.OnPlanBegin(_bundle.Packages.Count) == Result.Cancel)
            {
                _application.OnPlanComplete(UserExit);
                return;
            }

            foreach (var package in _bundle.Packages)
            {
                var state = _detected.TryGetValue(package.Id, out var detected) ? detected : PackageState.Absent;
                var requested = action switch
                {
                    LaunchAction.Uninstall => package.Permanent ? RequestState.None : RequestState.Absent,
                    LaunchAction.Repair => RequestState.Repair,
                    LaunchAction.Layout => RequestState.Cache,
                    _ => RequestState.Present
                };
                _application.OnPlanPackageBegin(package.Id, ref requested);

                var execute = (state, requested) switch
                {
                    (PackageState.Present, RequestState.Absent) => ActionState.Uninstall,
                    (PackageState.Present, RequestState.Repair) => ActionState.Repair,
                    (PackageState.Absent, RequestState.Present) => ActionState.Install,
                    (PackageState.Absent, RequestState.Repair) => ActionState.Install,
                    _ => ActionState.None
                };
                var rollback = execute switch
                {
                    ActionState.Install => ActionState.Uninstall,
                    ActionState.Uninstall => ActionState.Install,
                    _ => ActionState.None
                };
                _application.OnPlanPackageComplete(package.Id, 0, state, requested, execute, rollback);
                _plan.Add((package, requested, execute));
            }

            _application.OnPlanComplete(0);
        }

        private void ApplyPhase()
        {
            if (_application!.OnApplyBegin() == Result.Cancel)
            {
                _application.OnApplyComplete(UserExit, ApplyRestart.None);
                return;
            }

            _application.OnApplyPhaseCount(2);
            var installed = _registration.ReadInstalledPackages();
            if (_plannedAction != LaunchAction.Uninstall)
            {
                _application.OnRegisterBegin();
                _registration.Write(installed);
                _application.OnRegisterComplete(0);
            }

            _application.OnCacheBegin();
            foreach (var (package, _, _) in _plan.Where(item => item.Requested is RequestState.Present or RequestState.Repair or RequestState.Cache))
            {
                _application.OnCachePackageBegin(package.Id, 1, 0);
                _application.OnCachePackageComplete(package.Id, 0, 0);
            }

            _application.OnCacheComplete(0);

            var executing = _plan.Where(item => item.Execute != ActionState.None).ToList();
            if (_plannedAction == LaunchAction.Uninstall)
            {
                // The chain is removed in reverse order.
                executing.Reverse();
            }

            var status = 0;
            _application.OnExecuteBegin(executing.Count);
            for (var index = 0; index < executing.Count && status == 0; index++)
            {
                var (package, _, execute) = executing[index];
                if (_application.OnExecutePackageBegin(package.Id, true) == Result.Cancel)
                {
                    status = UserExit;
                    break;
                }

                foreach (var progress in new[] { 0, 50, 100 })
                {
                    var overall = (index * 100 + progress) / executing.Count;
                    if (_application.OnExecuteProgress(package.Id, progress, overall) == Result.Cancel
                        || _application.OnProgress(progress, overall) == Result.Cancel)
                    {
                        status = UserExit;
                        break;
                    }
                }

                if (status == 0)
                {
                    if (execute == ActionState.Uninstall)
                    {
                        installed.Remove(package.Id);
                    }
                    else
                    {
                        installed.Add(package.Id);
                    }
                }

                _application.OnExecutePackageComplete(package.Id, status, ApplyRestart.None, 0);
            }

            // A cancel stops the chain, but the packages already done stay recorded in the
            // registration. Burn would run their planned rollback actions instead. Here the
            // rollback states are only reported in planning and never run.
            _application.OnExecuteComplete(status);

            if (_plannedAction == LaunchAction.Uninstall && installed.All(id => _bundle.Packages.Any(package => package.Id == id && package.Permanent)))
            {
                _application.OnUnregisterBegin();
                _registration.Remove();
                _application.OnUnregisterComplete(0);
            }
            else
            {
                _registration.Write(installed);
            }

            _application.OnApplyComplete(status, ApplyRestart.None);
        }

        public void GetPackageCount(out int pcPackages) => pcPackages = _bundle.Packages.Count;

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            pllValue = 0;
            if (!_variables.TryGetValue(wzVariable, out var value))
            {
                return NotFound;
            }

            if (value is long number || long.TryParse(value as string, out number))
            {
                pllValue = number;
                return 0;
            }

            return NotFound;
        }

        /// <summary>
        /// Copies the value with its terminator into the caller's buffer; a buffer that is too small
        /// gets the needed size in characters and ERROR_MORE_DATA.
        /// </summary>
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            if (!_variables.TryGetValue(wzVariable, out var value))
            {
                return NotFound;
            }

            var text = Convert.ToString(value) ?? string.Empty;
            if (wzValue == IntPtr.Zero || pcchValue < text.Length + 1)
            {
                pcchValue = text.Length + 1;
                return MoreData;
            }

            var chars = (text + "\0").ToCharArray();
            Marshal.Copy(chars, 0, wzValue, chars.Length);
            pcchValue = text.Length;
            return 0;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            pqwValue = 0;
            if (!_variables.TryGetValue(wzVariable, out var value) || !Version.TryParse(Convert.ToString(value), out var version))
            {
                return NotFound;
            }

            pqwValue = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine.VersionToLong(version);
            return 0;
        }

        public void SetVariableNumeric(string wzVariable, long llValue) => _variables[wzVariable] = llValue;

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            if (wzValue == IntPtr.Zero)
            {
                _variables.TryRemove(wzVariable, out _);
                return;
            }

            _variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public void SetVariableVersion(string wzVariable, long qwValue) =>
            _variables[wzVariable] = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Engine.LongToVersion(qwValue).ToString();

        /// <summary>
        /// Replaces each [Variable] with its value, as Burn's formatted strings do.
        /// </summary>
        public int FormatString(string wzIn, [Out] StringBuilder wzOut, ref int pcchOut)
        {
            // Only [Name] made of word characters is replaced. Burn also turns escapes such as
            // [\[], which EscapeString produces, back into the bracket. Here those escapes pass
            // through unchanged.
            var formatted = Regex.Replace(wzIn, @"\[(\w+)\]", match =>
                _variables.TryGetValue(match.Groups[1].Value, out var value) ? Convert.ToString(value) ?? string.Empty : string.Empty);
            return CopyOut(formatted, wzOut, ref pcchOut);
        }

        public int EscapeString(string wzIn, [Out] StringBuilder wzOut, ref int pcchOut) =>
            CopyOut(Regex.Replace(wzIn, @"[\[\]{}]", match => "[\\" + match.Value + "]"), wzOut, ref pcchOut);

        private static int CopyOut(string text, StringBuilder output, ref int capacity)
        {
            if (capacity < text.Length + 1)
            {
                capacity = text.Length + 1;
                return MoreData;
            }

            output.Append(text);
            capacity = text.Length;
            return 0;
        }

        /// <summary>
        /// A condition that names a variable holds when the variable is set and not 0.
        /// </summary>
        public void EvaluateCondition(string wzCondition, out bool pf) =>
            pf = _variables.TryGetValue(wzCondition.Trim(), out var value) && Convert.ToString(value) is { Length: > 0 } text && text != "0";

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) =>
            _localSources[wzPackageOrContainerId + "/" + wzPayloadId] = wzPath;

        /// <summary>
        /// This bundle is not embedded in another, so there is no parent to tell.
        /// </summary>
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => pnResult = (int)Result.None;

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => pnResult = (int)Result.None;

        /// <summary>
        /// The host carries out every package in its own process, so there is nothing to elevate.
        /// </summary>
        public int Elevate(IntPtr hwndParent) => 0;

        public void CloseSplashScreen()
        {
        }

        /// <summary>
        /// This bundle declares no update feed and no approved executables.
        /// </summary>
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) =>
            Log(LogLevel.Standard, $"No update feed in this bundle: {wzLocalSource ?? wzDownloadSource} ignored.");

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) =>
            Log(LogLevel.Standard, $"Nothing of this bundle is downloaded: {wzUrl} ignored.");

        /// <summary>
        /// Every launch completes with E_NOTFOUND and nothing is started. Burn runs the executable
        /// the bundle approves under that id.
        /// </summary>
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) =>
            _queue.Add(() => _application!.OnLaunchApprovedExeComplete(NotFound, 0));
    }
}
