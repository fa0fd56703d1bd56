using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Common;
using Foundation.Annotations;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Common
{
    /// <summary>
    /// <see cref="ServiceController"/> related extension methods.
    /// </summary>
    public static class ServiceControllerExtensions
    {
        /// <summary>
        /// Waits for the service to get the destination status.
        /// </summary>
        /// <param name="service">Tracking client service.</param>
        /// <param name="desiredStatus"><see cref="ServiceControllerStatus"/> the service should be in.</param>
        /// <param name="timeout">Timeout.</param>
        /// <returns>Inidcates whether the service got the desired status.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid service controller instance.</exception>
        /// <exception cref="System.ArgumentNullException">Please specify valid service desired status.</exception>
        /// <exception cref="System.ServiceProcess.TimeoutException">Failed to wait for the service to get the destination status.</exception>
        public static async Task WaitForStatusAsync(this ServiceController service, ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            // A null controller is rejected before any status is read, so the loop below never
            // sees a null service.
            Check.NotNull(service, nameof(service));

            // Enum.IsDefined rejects values cast from arbitrary integers; such a value could never
            // match Status, so the loop would spin until the timeout.
            if (!Enum.IsDefined(typeof(ServiceControllerStatus), desiredStatus))
            {
                throw new InvalidEnumArgumentException(nameof(desiredStatus), (int) desiredStatus, typeof(ServiceControllerStatus));
            }

            // The clock starts before the first Refresh, so the time that call takes counts
            // against the timeout.
            var sw = ValueStopwatch.StartNew();
            // Status is cached by ServiceController, so it must be refreshed before the first
            // comparison or a stale value decides the loop.
            service.Refresh();

            while (service.Status != desiredStatus)
            {
                // The timeout is only checked between polls, so the real wait can pass it by up to
                // one 250 ms delay plus a Refresh. A zero timeout still allows one status check
                // before throwing.
                if (sw.Elapsed > timeout)
                {
                    // The name is read once so that the message and the Data entry show the same
                    // value.
                    string targetServiceName = service.ServiceName;
                    throw new System.ServiceProcess.TimeoutException($"Failed to wait for '{targetServiceName}' to change status to '{desiredStatus}'.")
                    {
                        Data =
                        {
                            ["ServiceName"] = targetServiceName
                        }
                    };
                }

                // Polls every 250 ms; for example, a 10 second timeout allows about 40 checks.
                await Task.Delay(250)
                          .ConfigureAwait(continueOnCapturedContext: false);

                // Without this Refresh, Status would keep its cached value and the loop would only
                // end by timing out.
                service.Refresh();
            }
        }

        /// <summary>
        /// Stops the service and waits until it gets stopped.
        /// </summary>
        /// <param name="service">Tracking client service.</param>
        /// <param name="timeout">Timeout.</param>
        /// <exception cref="System.ArgumentNullException">Please specify valid service controller instance.</exception>
        /// <exception cref="System.ServiceProcess.TimeoutException">Failed to wait for the service to get the destination status.</exception>
        public static async Task StopAsync(this ServiceController service, TimeSpan timeout)
        {
            Check.NotNull(service, nameof(service));

            // A service that cannot stop, or is already stopped, returns quietly, so callers
            // cannot tell which case happened.
            if (!service.CanStop || IsStopped(service))
            {
                return;
            }

            // The Stop request is sent first and the wait follows; a service that never reaches
            // Stopped raises TimeoutException from the wait.
            service.Stop();
            await WaitForStatusAsync(service, ServiceControllerStatus.Stopped, timeout)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Stops the service and waits until it gets stopped.
        /// </summary>
        /// <param name="service">Tracking client service.</param>
        /// <param name="timeout">Timeout.</param>
        /// <returns><see langword="true"/> if service gets stopped;<see langword="false"/> - otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid service controller instance.</exception>
        /// <exception cref="System.ServiceProcess.TimeoutException">Failed to wait for the service to get the destination status.</exception>
        public static bool Stop(this ServiceController service, TimeSpan timeout)
        {
            Check.NotNull(service, nameof(service));

            // Stopped is checked before CanStop, because a stopped service reports CanStop as
            // false and would otherwise give false.
            if (IsStopped(service))
            {
                return true;
            }
            if (!service.CanStop)
            {
                // False means the service is running but refuses a stop request.
                return false;
            }

            service.Stop();
            // This is the blocking library wait, which throws
            // System.ServiceProcess.TimeoutException when the timeout passes, so true is only
            // returned once the service is stopped.
            service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

            return true;
        }

        /// <summary>
        /// Gets all services with convenient predicate.
        /// </summary>
        /// <param name="predicate">Predicate is used for filtering meaningful services.</param>
        /// <returns>All systems services.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid predicate function.</exception>
        public static IEnumerable<ServiceController> GetServices(Predicate<ServiceController> predicate)
        {
            Check.NotNull(predicate, nameof(predicate));

            // The filter is lazy; the predicate runs only when the result is enumerated, and the
            // controllers are not disposed here.
            return ServiceController.GetServices()
                                    .Where(s => predicate(s));
        }

        /// <summary>
        /// Tries to get device by convenient predicate.
        /// </summary>
        /// <param name="device">Result device.</param>
        /// <param name="predicate">Predicate is used for filtering meaningful services.</param>
        /// <returns><see langword="true"/> if the function completes successfully and device is found;<see langword="false"/> - otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid predicate function.</exception>
        public static bool TryGetDevice([NotNullWhen(true)] out ServiceController? device, Predicate<ServiceController> predicate)
        {
            Check.NotNull(predicate, nameof(predicate));

            // Only driver services are searched, and the first match wins when several satisfy the
            // predicate.
            device = ServiceController.GetDevices()
                                      .FirstOrDefault(s => predicate(s));

            return device != null;
        }

        /// <summary>
        /// Gets the service status.
        /// </summary>
        /// <param name="service">Tracking client service.</param>
        /// <returns><see langword="true"/> if service is running;<see langword="false"/> - otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid service controller instance.</exception>
        public static bool IsRunning(this ServiceController service)
        {
            Check.NotNull(service, nameof(service));

            // This reads the cached Status, so call Refresh first for a current value.
            return service.Status == ServiceControllerStatus.Running;
        }

        /// <summary>
        /// Gets the service status.
        /// </summary>
        /// <param name="service">Tracking client service.</param>
        /// <returns><see langword="true"/> if service is stopped;<see langword="false"/> - otherwise.</returns>
        /// <exception cref="System.ArgumentNullException">Please specify valid service controller instance.</exception>
        public static bool IsStopped(this ServiceController service)
        {
            Check.NotNull(service, nameof(service));

            // This reads the cached Status, so call Refresh first for a current value.
            return service.Status == ServiceControllerStatus.Stopped;
        }

        /// <summary>
        /// Sets the security descriptor (SDDL format).
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="sddl">The sddl.</param>
        /// <exception cref="System.ArgumentNullException">Please specify valid service name.</exception>
        /// <exception cref="System.ArgumentNullException">Please specify valid sddl.</exception>
        /// <exception cref="System.InvalidOperationException">Failed to start sc.exe process!</exception>
        /// <see cref="http://msdn.microsoft.com/en-us/library/windows/desktop/aa379567.aspx"/>
        public static void SetSecurityDescriptor(string service, string sddl)
        {
            Check.NotEmpty(service, nameof(service));
            Check.NotEmpty(sddl, nameof(sddl));

            // Double quotes are stripped from both values so they stay inside the quoted sc.exe
            // arguments; the full system path avoids resolving sc.exe through the search path.
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(Environment.SystemDirectory, "sc.exe"),
                Arguments = string.Format(CultureInfo.InvariantCulture, "sdset \"{0}\" \"{1}\"", service.Replace("\"", string.Empty), sddl.Replace("\"", string.Empty)),
                CreateNoWindow = true,
                UseShellExecute = false
            };

            // Process.Start can return null, which is turned into an exception here.
            using (var process = Process.Start(startInfo))
            {
                if (process == null)
                {
                    throw new InvalidOperationException("Failed to start sc.exe process!");
                }

                // Waits at most 2 seconds. A timeout or a non-zero exit code raises an exception.
                if (!process.WaitForExit((int) TimeSpan.FromSeconds(2d).TotalMilliseconds))
                {
                    throw new InvalidOperationException("sc.exe process did not finish in time!");
                }
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "sc.exe process failed with exit code {0}!", process.ExitCode));
                }
            }
        }
    }
}
