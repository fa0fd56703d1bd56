using System;

namespace Suite.Identity
{
    /// <summary>
    /// The product's build identity: its version, and the codes that identify its installer
    /// packages and the related products the installer and cleanup look for.
    /// </summary>
    /// <remarks>
    /// The package codes are this build's own: a package or bundle is recognised only when it
    /// carries one of them. The engine codes are the ones the cleanup tool names for the engine
    /// and driver packages.
    /// </remarks>
    public static class Defs
    {
        public const string PRODUCT_VERSION = "1.0.0";

        /// <summary>
        /// The build (release) number of this version.
        /// </summary>
        public const string VERSION_BUILD = "0";

        public const string ProductVersionString = PRODUCT_VERSION;

        public static readonly Version ProductVersion = Version.Parse(PRODUCT_VERSION);

        /// <summary>
        /// The service's name for this version; its event log source starts with it.
        /// </summary>
        public const string ProductVersionedServiceDisplayName = "UltraAV.Service_" + PRODUCT_VERSION;

        /// <summary>
        /// The service's display name for this version.
        /// </summary>
        public const string ProductVersionedServiceDisplayName2 = "UltraAV Service " + PRODUCT_VERSION;

        /// <summary>
        /// The upgrade code of the suite's bundle.
        /// </summary>
        public static readonly Guid UpgradeCode = new Guid("414E8AA6-7B3B-4B30-9788-59062E69AAF3");

        /// <summary>
        /// The suite's 64-bit application package.
        /// </summary>
        public static readonly Guid ProjectGuidX64 = new Guid("FED8BF11-7EAC-4051-99E4-B6336E644CA8");

        /// <summary>
        /// The 32-bit cleanup tool's package.
        /// </summary>
        public static readonly Guid CleanupProjectGuid = new Guid("ADAA5DAD-409E-4327-9FA6-7197908E3F2B");

        /// <summary>
        /// The upgrade code of the other brand's bundle.
        /// </summary>
        public static readonly Guid AuraUpgradeCode = new Guid("12DAB3C8-FED2-4B4A-A972-749279A15AC6");

        public static readonly Guid DravofenUpgradeCode = new Guid("3FFD7077-EFFC-420D-B1BC-968D57836030");

        /// <summary>
        /// The product code of the legacy (Inno Setup) edition.
        /// </summary>
        public static readonly Guid LegacyDravofenCode = new Guid("26113172-B50F-42C0-B191-65E16D4C41E2");

        public static readonly Guid AvEngineX64Id = new Guid("E43F2902-B5C4-44B1-85D3-98BB206FE98A");

        public static readonly Guid AvDriverX64Id = new Guid("59468A1F-56A7-4CE1-B525-2099A91C13C3");
    }
}
