/*
 * Adapts the installer Session to ISession by forwarding property access, binary extraction, mode
 * queries and logging. It stamps every log line with a local time prefix.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using WixSharp;

namespace Calvotor.Sdk.Setup.Actions;

internal sealed class SessionFacade : ISession
{
    private readonly Session _session;

    public SessionFacade(Session session)
    {
        _session = session;
    }
    public string GetProperty(string key)
        => _session.Property(key);
    /// <summary>
    /// Reads go through the Property helper, while writes go through the session indexer.
    /// </summary>
    public void SetProperty(string key, string value)
        => _session[key] = value;
    public void SaveBinary(string binary, string file)
        => _session.SaveBinary(binary, file);
    public bool GetMode(InstallRunMode mode)
        => _session.GetMode(mode);
    public void Log(string msg)
        => _session.Log(InsertPrefix(msg));
    public void Log(string format, params object[] args)
        => _session.Log(InsertPrefix(format), args);

    /// <summary>
    /// At 14:05:09.123, "Done" becomes "SessionLog: 14:05:09.123 Done". In the format overload the
    /// prefix is added to the format string itself, and because the time contains no braces, the
    /// {0} placeholders still line up with args.
    /// </summary>
    private static string InsertPrefix(string format)
        => $"SessionLog: {DateTimeOffset.Now:HH:mm:ss.fff} {format}";
}
