using System.Threading.Tasks;

namespace Suite.Client.Executable;

/// <summary>
/// The startup routine the bootstrapper picks from the command line and runs once with the
/// process arguments.
/// </summary>
public interface IStartup
{
    Task ExecuteAsync(string[] args);
}
