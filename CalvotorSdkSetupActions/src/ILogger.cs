/*
 * Logging contract: a plain message or a composite format string with arguments.
 */
using System.Runtime.CompilerServices;

namespace Calvotor.Sdk.Setup.Actions;
public interface ILogger
{
    void Log(string message);

    void Log(string format, params object[] args);
}
