/*
 * Contract with one asynchronous operation that sends credentials as a Task.
 */
using System.Threading.Tasks;

namespace Suite.Client.Presentation.WebExtension
{
    public interface IWebExtensionConnectionService
    {
        Task SendCredentials();
    }
}
