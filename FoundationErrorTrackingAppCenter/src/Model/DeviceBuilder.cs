/*
 * Assembles a Device description for error reports from values set through chained With methods
 * plus values read from the machine when Build runs. Each With method stores one field and returns
 * the same builder, so calls can come in any order before Build. Build reads the registry, WMI,
 * the local time zone and the entry assembly on every call. It also turns several stored values
 * into empty strings when they are null or a known firmware placeholder.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Management;
using System.Reflection;

namespace Foundation.ErrorTracking.AppCenter.Model
{
    internal sealed class DeviceBuilder
    {
        /// <summary>
        /// Fields left unset stay null; Build turns most of them into empty strings or defaults,
        /// but screen size and country code pass through as they are.
        /// </summary>
        private string _sdkName;
        private Version _sdkVersion;
        private Version _appVersion;
        private string _appBuild;
        private string _screenSize;
        private string _deviceModel;
        private string _oemName;
        private string _countryCode;
        private string _locale;

        /// <summary>
        /// Starts with a placeholder SDK name, version 0.1.0, and the country code from
        /// Foundation.Common.GeoLocation, so Build has values even if no With call is made.
        /// </summary>
        public DeviceBuilder()
        {
            _sdkName = "unknown-sdk";
            _sdkVersion = new Version(0, 1, 0);
            _countryCode = Foundation.Common.GeoLocation.CountryCodeIso2;
        }

        private static string GetAppNamespace()
        {
            // Returns the namespace of the type that declares the entry point, or null when there
            // is no entry assembly.
            return Assembly.GetEntryAssembly()?.EntryPoint.DeclaringType?.Namespace;
        }
        
        private static string GetOsBuild()
        {
            string osInfo;
            // Falls back to the second key path only when the first cannot be opened.
            using (var reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion")
                             ?? Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersionDV"))
            {
                var productName = reg.GetValue("ProductName");

                if (productName != null)
                {
                    // Missing values show as "none", e.g. "Windows 10 Pro, ReleaseId none, Version
                    // 19045, Revision #3324".
                    var releaseId = reg.GetValue("ReleaseID", "none");
                    var buildNumber = reg.GetValue("CurrentBuild", "none");
                    var revision = reg.GetValue("UBR", "none");

                    osInfo = $"{productName}, ReleaseId {releaseId}, Version {buildNumber}, Revision #{revision}";
                }
                else
                {
                    var buildLab = reg.GetValue("BuildLabEx", "unknown");
                    var currentBuild = reg.GetValue("CurrentBuildNumber", "none");
                    var productParts = reg.GetValue("ProductName")?.ToString().Split('.');
                    var productGroup = productParts is not null && productParts.Length >= 2 ? productParts[1] : "none";

                    osInfo = $"{buildLab}, Build {currentBuild}, Product Group {productGroup}";
                }
            }

            return osInfo;
        }

        /// <summary>
        /// Returns the Version property of the first Win32_OperatingSystem instance, such as
        /// "10.0.19045". It returns an empty string when there is no instance or access is denied;
        /// other exceptions propagate.
        /// </summary>
        private static string GetOsVersion()
        {
            try
            {
                using (var manageObject = new ManagementClass("Win32_OperatingSystem"))
                {
                    foreach (var info in manageObject.GetInstances())
                    {
                        return (string) info["Version"];
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        private static int GetTimezoneOffset()
        {
            // BaseUtcOffset leaves out daylight saving, so UTC+1 gives 60 even in summer.
            return (int) TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
        }

        private static int? GetOsApiLevel()
        {
            return null;
        }

        public Device Build()
        {
            return new Device
            {
                SdkName = _sdkName,
                SdkVersion = _sdkVersion?.ToString() ?? string.Empty,
                Model = GetModel(),
                OemName = GetOemName(),
                OsName = "Windows NT",
                OsVersion = GetOsVersion(),
                Locale = _locale ?? CultureInfo.CurrentCulture.Name,
                TimeZoneOffset = GetTimezoneOffset(),
                ScreenSize = GetScreenSize(),
                AppVersion = _appVersion?.ToString(_appVersion.Build < 0 ? 2 : 3) ?? string.Empty,
                AppBuild = _appBuild ?? string.Empty,
                OsBuild = GetOsBuild(),
                OsApiLevel = GetOsApiLevel(),
                AppNamespace = GetAppNamespace(),
                CarrierCountry = GetCarrierCountry()
            };
        }

        public DeviceBuilder WithCountryCode(string countryCode)
        {
            // Accepts null or a two-letter code; any other length keeps the previous value, so
            // "DE" is stored but "DEU" is ignored.
            _countryCode = countryCode is null || countryCode.Length == 2 ? countryCode : _countryCode;

            return this;
        }

        public DeviceBuilder WithSdkVersion(Version version)
        {
            _sdkVersion = version;

            return this;
        }

        public DeviceBuilder WithOemName(string oemName)
        {
            _oemName = oemName;

            return this;
        }

        public DeviceBuilder WithSdkName(string sdkName)
        {
            _sdkName = sdkName;

            return this;
        }

        public DeviceBuilder WithAppBuild(string build)
        {
            _appBuild = build;

            return this;
        }
        
        public DeviceBuilder WithLocale(string locale)
        {
            _locale = locale;

            return this;
        }

        public DeviceBuilder WithAppVersion(Version version)
        {
            _appVersion = version;

            return this;
        }

        public DeviceBuilder WithScreenSize(string screenSize)
        {
            _screenSize = screenSize;

            return this;
        }

        public DeviceBuilder WithDeviceModel(string deviceModel)
        {
            _deviceModel = deviceModel;

            return this;
        }

        private string GetModel()
        {
            try
            {
                // The BIOS placeholder "To Be Filled By O.E.M." is treated like a missing model.
                return _deviceModel is null or "To Be Filled By O.E.M."
                    ? string.Empty
                    : _deviceModel;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }


        private string GetOemName()
        {
            try
            {
                // The generic "System manufacturer" vendor string counts as no OEM name.
                return _oemName is null or "System manufacturer"
                    ? string.Empty
                    : _oemName;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        private string GetScreenSize()
        {
            return _screenSize;
        }
        
        private string GetCarrierCountry()
        {
            return _countryCode;
        }
    }
}
