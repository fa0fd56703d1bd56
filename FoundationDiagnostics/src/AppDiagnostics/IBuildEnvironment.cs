/*
 * Declares an internal flag that reports whether the current build is a debug build.
 */
namespace Foundation.Diagnostics.AppDiagnostics;

internal interface IBuildEnvironment
{
    bool IsDebugBuild { get; }
}
