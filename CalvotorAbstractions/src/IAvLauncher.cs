/*
 * Defines an asynchronous start and stop pair; callers await each returned Task.
 */
using System.Threading.Tasks;

namespace Calvotor.Abstractions;

public interface IAvLauncher
{
    Task StartAsync();

    Task StopAsync();
}
